using Brineria.Automation;

namespace Brineria.Game.Automation
{
	public class OpenTikiMenu : AutomationUnit
	{
		public override IUnitAction Resolve( IAutomationActor actor )
		{
			return null;
		} // Resolve
	} // class OpenTikiMenu
} // namespace Brineria.Game.Automation
