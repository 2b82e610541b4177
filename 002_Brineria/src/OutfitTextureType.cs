using System;

/// <summary>
/// Type of outfit texture
/// </summary>
public enum OutfitTextureType
{
    None,
    Skin,
    Face,
    Suit,
    Beard,
    Hair,
    /// <summary>
    /// MaxValue is 6, the number of texture types before it.
    /// </summary>
    MaxValue
}
