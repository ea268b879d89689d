/// <summary>
/// Unit box limit type.
/// </summary>
public enum UnitBoxLimitType
{ 
    /// <summary>
    /// The value tells which screen hit the box limit, so the follow-up can differ.
    /// </summary>
    Dungeon,
    Gacha,
    Info,
    Search,
    Slate,
}
