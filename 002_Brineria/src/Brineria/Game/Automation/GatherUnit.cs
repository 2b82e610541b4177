/*
 * Scans the active city's buildings and offers an action that clicks the icon of the first one
 * whose contract can be collected on click; with none, Resolve returns null.
 */
using Brineria.Automation;

namespace Brineria.Game.Automation
{
	public class GatherUnit : AutomationUnit
	{
		public override IUnitAction Resolve( IAutomationActor actor )
		{
			foreach( var pair in GameService.ActivePlayer.City.Entity.buildings )
			{
				var placing = pair.Value.GetPlacingBuilding();
				if( placing == null || !placing.BuildingIconManager.CanCollectContractOnClick() )
					continue;

				return new UnitAction.Anonymous( () => { placing.BuildingIconManager.OnUIClick(); return 0; }, null );
			} // foreach

			return null;
		} // Resolve
	} // class GatherUnit
} // namespace Brineria.Game.Automation
