using Brineria.Automation;

namespace Brineria.Game.Automation
{
	public class CaptureVisitors : AutomationUnit
	{
		public override IUnitAction Resolve( IAutomationActor actor )
		{
			return null;
		} // Resolve
	} // class CaptureVisitors
} // namespace Brineria.Game.Automation
