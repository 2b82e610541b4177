/*
 * Describes the driving state; its target is whatever vehicle view is assigned, and null until
 * then.
 */
using Brineria.Game.AI;

namespace Brineria.Game
{
	public class DriverBehaviorDescription : BehaviorActionDescription
	{
        public VehicleViewMecanim vehicleView;

		public DriverBehaviorDescription()
		{
		}

		public override NpcBehaviorState State { get { return NpcBehaviorState.Driving; } }

		public override object ActionTarget { get { return vehicleView; } } 
	}
}
