using UnityEngine;

namespace NodeCanvas.DialogueTrees
{
    ///<summary>A Dialogue Actor interface. Needs to be implemented by your own character class type in order to use with MultiTargetSpeech nodes.</summary>
    public interface IDialogueActor
    {
        string name         { get; }
        Texture2D portrait  { get; }
        Sprite portraitSprite { get; }
        Color  dialogueColor { get; }
        Vector3 dialoguePosition  { get; } //whether the dialogue should appear for that actor and if so where (Usualy just above the actor's head).
        Transform transform { get; }
    }
}
