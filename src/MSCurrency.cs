/// <summary>
/// Currencies a price can be paid in.
/// </summary>
public enum MSCurrency {
    Credits,
    Gems,
    RealMoney
}
