/*
 * Describes the construction state; its target is the building being placed, passed to the
 * constructor and returned unchanged by ActionTarget.
 */
using CityBuilder.Buildings.Data;

namespace Brineria.Game
{
	public class ConstructionBehaviorDescription: BehaviorActionDescription
	{
        public IPlacingBuilding placingBuilding;

        public ConstructionBehaviorDescription(IPlacingBuilding placingBuilding)
        {
            this.placingBuilding = placingBuilding;
        }

        public override NpcBehaviorState State { get { return NpcBehaviorState.Construction; } }

        public override object ActionTarget { get { return placingBuilding; } }
	}
}
