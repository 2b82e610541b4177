/*
 * Describes the fake-flow state with an arbitrary target object. The parameterless constructor
 * leaves the target null, and subclasses can set the protected field.
 */
using BRARIMEX;

namespace Brineria.Game
{
	public class FakeFlowBehaviorDescription: BehaviorActionDescription
	{
        protected object target;

        public FakeFlowBehaviorDescription()
        {
        }

        public FakeFlowBehaviorDescription(object target)
        {
            this.target = target;
        }

		public override NpcBehaviorState State { get { return NpcBehaviorState.FakeFlow; } }

        public override object ActionTarget { get { return target; } }
	}
}
