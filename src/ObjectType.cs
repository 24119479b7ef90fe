using UnityEngine;

/// <summary>
///  Different objects types that can be spawned to challenge the player's attention
/// </summary>
public enum ObjectType
{
    /// <summary>
    /// Target comes first, so it is the default value of an ObjectType field; None marks no object.
    /// </summary>
    Target,
    Distractor,
    None,
    Polygon,
    Gauss,
    Noise,
    ScratchyNoise
}
