/*
 * Describes the flow state; the assigned flow focus object serves as the target and, like the
 * state, is marked for display with ViewField.
 */
using System;

namespace Brineria.Game
{
	using Config;
    using AI;
    using BRARIMEX;

    [Serializable]
	public class FlowBehaviorDescription : BehaviorActionDescription
	{
        [ViewField]
        public FlowFocusObject flowFocusObject;

        public FlowBehaviorDescription()
		{
		}

		[ViewField]
        public override NpcBehaviorState State { get { return NpcBehaviorState.Flow; } }

        [ViewField]
        public override object ActionTarget { get { return flowFocusObject; } }
	}
}
