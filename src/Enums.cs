/// <summary>
/// The world the player is in; a scene starts in reality.
/// </summary>
public enum WorldState
{
    InReality,
    InDream,
    Crafting
}

public enum EndingType
{
    Death
}

public enum EnemyType
{
    Jumper,
    SuperJumper,
    Spiker,
    Bomber
}

public enum WeaponType
{
}
