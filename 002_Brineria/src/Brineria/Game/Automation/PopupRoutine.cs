/*
 * Asks the window registry for a visible modal window and offers an action that closes it; with no
 * such popup, Resolve returns null.
 */
using Brineria.Automation;
using Brineria.UI;

namespace Brineria.Game.Automation
{
	public class PopupRoutine : AutomationUnit
	{
		public override IUnitAction Resolve( IAutomationActor actor )
		{
			var popup = WindowRegistry.Mono.GetWindow( w => w.WindowType == WindowType.Modal && w.Visible );
			if( popup == null )
				return null;

			return new UnitAction.Anonymous( () => { popup.Close(); return 0; }, null );
		} // Resolve
	} // class PopupRoutine
} // namespace Brineria.Game.Automation
