namespace ParadoxNotion
{
    /// <summary> Play directions when playing an animation on a Timeline</summary>
    public enum PlayDirections
    {
        Forward,
        Backward,
        Toggle
    }
}
