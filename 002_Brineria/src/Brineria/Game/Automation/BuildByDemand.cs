/*
 * Offers an automation action only while the current intent task has a construction objective
 * whose action is Build; the action asks the task service to assist that task.
 */
using Brineria.Automation;

namespace Brineria.Game.Automation
{
	public class BuildByDemand : AutomationUnit
	{
		public override IUnitAction Resolve( IAutomationActor actor )
		{
			var task = IntentService.Task;
			var objective = task == null ? null : task.Objective as ConstructionObjective;
			if( objective == null || objective.Action != ConstractionAction.Build )
				return null;

			return new UnitAction.Anonymous( () => TaskService.TaskAssist( task ), null );
		} // Resolve
	} // class BuildByDemand
} // namespace Brineria.Game.Automation
