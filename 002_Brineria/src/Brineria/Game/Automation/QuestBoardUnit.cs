/*
 * Passes resolving to the quest window, used as an automation unit, and returns its action, or
 * null when it offers none.
 */
using Brineria.Automation;

namespace Brineria.Game.Automation
{
	public class QuestBoardUnit : AutomationUnit
	{
		public override IUnitAction Resolve( IAutomationActor actor )
		{
			IUnitAction action;
			var window = WindowService.QuestWindow as IAutomationUnit;
			return window.TryResolve( actor, out action ) ? action : null;
		} // Resolve
	} // class QuestBoardUnit
} // namespace Brineria.Game.Automation
