/// <summary>
/// Equipment slot kinds, with None as the default zero value.
/// </summary>
public enum EquipmentType
{
    None,
    Helmet,
    Belt,
    Gauntlet,
    Backpack,
    Booster
}
