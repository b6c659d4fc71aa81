/// <summary>
/// Loot quality tiers numbered from None at zero up to Legendary at four, so tiers compare
/// numerically.
/// </summary>
public enum LootQuality {
    None = 0,
    Common,
    Uncommon,
    Rare,
    Legendary
}
