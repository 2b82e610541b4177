/*
 * Offers an action that closes the people talk window, but only while that window exists and is
 * visible; otherwise Resolve returns null.
 */
using Brineria.Automation;
using Brineria.UI;

namespace Brineria.Game.Automation
{
	public class ClosePeopleDialog : AutomationUnit
	{
		public override IUnitAction Resolve( IAutomationActor actor )
		{
			var window = WindowService.PeopleTalkWindow;
			if( window == null || !window.Visible )
				return null;

			return new UnitAction.Anonymous( () => { window.Close(); return 0; }, null );
		} // Resolve
	} // class ClosePeopleDialog
} // namespace Brineria.Game.Automation
