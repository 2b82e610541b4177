using System;

/// <summary>
/// flags describing camera controll block type
/// </summary>
[Flags]
public enum CameraBlockFlags : byte
{
    None = 0,

    Move = 1,
    Rotate = 2,

    /// <summary>
    /// All sets every bit of the byte, so it also covers any flag added later.
    /// </summary>
    All = 0xff,
}
