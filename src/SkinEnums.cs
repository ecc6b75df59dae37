/// <summary>
/// Enums for avatar kind and for the part slots, such as body, helmet, shield or weapon.
/// </summary>
public enum AvataType
{
    Female,
    Male,
    Other,
    All
}

public enum Sparepart
{
    None,
    Body,
    Helmet,
    Shield,
    Weapon,
    Other
}
