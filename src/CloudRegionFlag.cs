/*
 * Cloud regions as single-bit flags, so several can be combined in one mask.
 */
using System;



[Flags] public enum CloudRegionFlag { eu = 1 << 0, us = 1 << 1, asia = 1 << 2, jp = 1 << 3, au = 1 << 4 };
