namespace ParadoxNotion
{
    /// <summary> OnMouseDown or OnMouseUp</summary>
    public enum MouseClickEvent
    {
        MouseDown,
        MouseUp
    }
}
