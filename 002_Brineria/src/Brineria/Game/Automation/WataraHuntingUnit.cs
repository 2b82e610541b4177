/*
 * An automation unit whose Resolve always returns null, so it offers no action.
 */
using Brineria.Automation;

namespace Brineria.Game.Automation
{
	public class WataraHuntingUnit : AutomationUnit
	{
		public override IUnitAction Resolve( IAutomationActor actor )
		{
			return null;
		} // Resolve
	} // class WataraHuntingUnit
} // namespace Brineria.Game.Automation
