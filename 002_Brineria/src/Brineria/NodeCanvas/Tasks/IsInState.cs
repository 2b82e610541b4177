/*
 * Behaviour-tree condition for an Animator agent. It passes when an AnimatorStateTracker on the
 * agent's GameObject reports playback of stateId as finished. The tracker is obtained through
 * RequireComponent on every check.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.NodeCanvas.Tasks
{
    /// <summary>
    /// Determines whether the animator state tracker reports the given state as finished.
    /// </summary>
    [Category("Mecanim")]
    [Name("Is In State")]
    public class IsInState : ConditionTask<UnityEngine.Animator>
    {
        public BBParameter<int> layerIndex;
        public BBParameter<string> stateId;

        public IsInState()
        {
            
        }

        protected override string info
        {
            // Fixed label shown for the task.
            get { return "Mec.Is In State"; }
        }

        protected override bool OnCheck()
        {
            return agent
                .gameObject
                .RequireComponent<AnimatorStateTracker>()
                .PlaybackFinished(stateId.value);
        }
    }
}
