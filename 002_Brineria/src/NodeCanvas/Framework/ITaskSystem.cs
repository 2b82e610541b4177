using System;

using UnityEngine;

using Object = UnityEngine.Object;


namespace NodeCanvas.Framework
{
    /// <summary> Contextual components used in TaskSystems such as FSMs and BehaviourTrees</summary>
    public interface ITaskSystem
    {
        Component agent {get; }
        IBlackboard blackboard  {get;}
        float elapsedTime {get;}
        Object contextObject {get;} // Any context's Object reference. Context's gameObject if applicable

        void SendTaskOwnerDefaults();
        void SendEvent(ParadoxNotion.EventData eventData);
    }
}
