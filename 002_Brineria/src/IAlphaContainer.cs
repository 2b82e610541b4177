using System;

/// <summary>
/// container with opacity channel
/// </summary>
public interface IAlphaContainer
{
    /// <summary>
    /// invokes when
    /// transparency channel changed
    /// </summary>
    event Action<float> OnAlphaChanged;
    /// <summary>
    /// transparency channel
    /// </summary>
    float Alpha { get; set; }
}
