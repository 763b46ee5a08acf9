/*
 * Shared enums: a two-sided faction and four grid directions plus None.
 */
using UnityEngine;

public enum Faction
{
    Player,
    Enemy
}

public enum SnakeDir
{
    None,
    Right,
    Up,
    Left,
    Down
}
