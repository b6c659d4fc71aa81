/*
 * Bit flags for item categories, which combine with | to filter several at once.
 */
using System;

[Flags] public enum CategoryFilter {
    Helmets     = (1 << 0),
    Gauntlets   = (1 << 1),
    Belts       = (1 << 2),
    Backpacks   = (1 << 3),
    Boosters    = (1 << 4),
}
