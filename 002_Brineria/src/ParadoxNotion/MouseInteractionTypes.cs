namespace ParadoxNotion
{
    ///<summary> Defines the type of mouse interaction with a Tree AI</summary>
    public enum MouseInteractionTypes
    {
        ///<summary> The mouse cursor enters the collider</summary>
        MouseEnter,

        ///<summary> The mouse cursor exits the collider</summary>
        MouseExit,
        
        ///<summary> The mouse cursor is over the collider</summary>
        MouseOver
    }
}
