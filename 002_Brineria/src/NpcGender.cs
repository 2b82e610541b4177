using System;

/// <summary>
/// Desgbes available variations of NPC gender
/// </summary>
public enum NpcGender
{
    /// <summary>
    /// not defined gender
    /// </summary>
	None,
    /// <summary>
    /// random gender
    /// </summary>
	Random,
    /// <summary>
    /// male
    /// </summary>
	Male,
    /// <summary>
    /// female
    /// </summary>
	Female,
}
