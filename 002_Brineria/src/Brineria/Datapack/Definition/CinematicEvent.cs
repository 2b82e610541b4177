/*
 * A cutscene event that carries the scene name, with two event templates, registered under the
 * "game/cinematic" scope, for the scene starting and finishing.
 */
using Brineria.MVCS;

namespace Brineria.Datapack.Definition
{
	/// <summary>
	/// A cutscene starting or finishing, by name.
	/// </summary>
	public struct CinematicEvent
	{
		static readonly IEventScope routes = EventScopeFactory.OfType(typeof(CinematicEvent), "game/cinematic");

		public static readonly EventTemplate<CinematicEvent> SCENE_STARTED = (EventTemplate<CinematicEvent>)routes.Require("/started");
		public static readonly EventTemplate<CinematicEvent> SCENE_FINISHED = (EventTemplate<CinematicEvent>)routes.Require("/finished");

		public readonly string name;

		public CinematicEvent(string name)
		{
			this.name = name;
		}
	}
}
