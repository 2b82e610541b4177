/// <summary>
/// Each string must match a layer name set up in the project. These are Unity's built-in layers.
/// </summary>
public class Layers
{
    /// <summary>
    /// The "Default" layer. Used by most GameObjects, unless another layer is specified.
    /// </summary>
    public static readonly BRARIMEX.UnityLayer Default = "Default";

    /// <summary>
    /// The "TransparentFX" layer.
    /// </summary>
    public static readonly BRARIMEX.UnityLayer TransparentFX = "TransparentFX";

    /// <summary>
    /// The "Ignore Raycast" layer.
    /// </summary>
    public static readonly BRARIMEX.UnityLayer IgnoreRaycast = "Ignore Raycast";

    /// <summary>
    /// The "Water" layer.
    /// </summary>
    public static readonly BRARIMEX.UnityLayer Water = "Water";

    /// <summary>
    /// The "UI" layer.
    /// </summary>
    public static readonly BRARIMEX.UnityLayer UI = "UI";
}
