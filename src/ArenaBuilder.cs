using UnityEngine;

public enum Faction
{
    Snake,
    Enemy
}

public enum SnakeDir
{
    /// <summary>
    /// None means not yet moved; direction writes skip it.
    /// </summary>
    None,
    Right,
    Up,
    Left,
    Down
}
