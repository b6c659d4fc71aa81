/// <summary>
/// Available battle maps, numbered from DarkMoon at zero in declaration order.
/// </summary>
public enum MSMap {
    DarkMoon,
    Desert,
    FantasyForest,
    SpaceShip
}
