namespace ParadoxNotion
{
    ///<summary> Buttons keys to use with GlobalInput</summary>
    public enum ButtonKeys
    {
        Left,
        Right,
        Middle
    }
}
