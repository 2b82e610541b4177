using Brineria.MVCS;

namespace Brineria.Game
{
	/// <summary>
	/// The camera moving to show something, by name.
	/// </summary>
	public struct CameraEvent
	{
		static readonly IEventScope routes = EventScopeFactory.OfType(typeof(CameraEvent), "game/camera");

		public static readonly EventTemplate<CameraEvent> ViewTo = (EventTemplate<CameraEvent>)routes.Require("/view-to");

		public readonly string name;

		public CameraEvent(string name)
		{
			this.name = name;
		}
	}
}
