using UnityEngine;

namespace NodeCanvas.DialogueTrees
{
    /// <summary> A Statement interface. May be implemented by anything that holds a statement (e.g. speech, options, choices etc). </summary>
    public interface IStatement
    {
        string text { get; }
        AudioClip audio { get; }
        string meta { get; }
    }
}
