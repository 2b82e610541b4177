/*
 * Defines loading-screen events: SHOW and HIDE are routes under game/loading, while PROGRESS and
 * VIEW_PROGRESS are plain named events. An instance carries phase, name and progress.
 */
using Brineria.MVCS;

namespace Brineria.Game {
    public struct LoadingEvent {
		private static readonly IEventScope events = EventScopeFactory.OfType(typeof(LoadingEvent), null);
		/// <summary>
		/// This scope gives the names the game/loading prefix, so SHOW and HIDE are addressed as
		/// paths under it.
		/// </summary>
		private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(LoadingEvent), "game/loading");
		
		#region SHOW | HIDE 

		public static readonly EventTemplate SHOW = routes.Require("/show");
		public static readonly EventTemplate HIDE = routes.Require("/hide");
		#endregion	


		#region PROGRESS | STAGE | UPDATE
		
		public static readonly EventTemplate<LoadingProgressEvent> PROGRESS = events.Require("PROGRESS");
		public static readonly EventTemplate<LoadingEvent> VIEW_PROGRESS = events.Require("VIEW_PROGRESS");
		#endregion

		public int phase;
		public string name;
		public float progress;

		/// <summary>
		/// Sends this event to the loading window (VIEW_PROGRESS).
		/// </summary>
		public void Emit()
		{
			// The struct is passed by value, so listeners get a copy and later field changes do
			// not affect it.
			VIEW_PROGRESS.Emit(this);
		}
	}
} // namespace Brineria.Game
