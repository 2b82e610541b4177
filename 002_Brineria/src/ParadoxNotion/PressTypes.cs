namespace ParadoxNotion
{
    /// <summary> Up, Down or Pressed</summary>
    public enum PressTypes
    {
        Down,
        Up,
        Pressed //While being pressed
    }
}
