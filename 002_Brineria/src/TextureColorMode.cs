using System;

/// <summary>
/// Different modes of how the color will be computed
/// </summary>
public enum TextureColorMode
{
    /// <summary>
    /// Default is also the zero value of this enum.
    /// </summary>
    Default,
    Random,
    Custom
}
