/*
 * Every template is fetched from one event scope made for IStore<PlayerBuilding> payloads under
 * the building name, so each is keyed by its own route, such as /click or the nested
 * /contracts/done. All fields are built when the class is first used, and subscribers and emitters
 * share these instances.
 */
using Brineria.MVCS;

namespace Brineria.Game.UI
{
	/// <summary>
	/// Events of the views of placed buildings, each carrying the view.
	/// </summary>
	public static class BuildingViewEvent
	{
		/// <summary>
		/// Declared before the templates because static field initialisers run in textual order;
		/// placed below them, routes would still be null when Require is called.
		/// </summary>
		private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(IStore<PlayerBuilding>), "building");

		/// <summary>
		/// The cast throws at type initialisation if Require returns a template for another payload
		/// type.
		/// </summary>
		public static readonly EventTemplate<IStore<PlayerBuilding>> INITIALIZED = (EventTemplate<IStore<PlayerBuilding>>)routes.Require("/initialized");
		public static readonly EventTemplate<IStore<PlayerBuilding>> ENABLED = (EventTemplate<IStore<PlayerBuilding>>)routes.Require("/enabled");
		public static readonly EventTemplate<IStore<PlayerBuilding>> DISABLED = (EventTemplate<IStore<PlayerBuilding>>)routes.Require("/disabled");
		public static readonly EventTemplate<IStore<PlayerBuilding>> CLICK = (EventTemplate<IStore<PlayerBuilding>>)routes.Require("/click");
		public static readonly EventTemplate<IStore<PlayerBuilding>> SELECT = (EventTemplate<IStore<PlayerBuilding>>)routes.Require("/select");
		public static readonly EventTemplate<IStore<PlayerBuilding>> DESELECT = (EventTemplate<IStore<PlayerBuilding>>)routes.Require("/deselect");
		public static readonly EventTemplate<IStore<PlayerBuilding>> MOVE = (EventTemplate<IStore<PlayerBuilding>>)routes.Require("/move");
		public static readonly EventTemplate<IStore<PlayerBuilding>> ROTATE = (EventTemplate<IStore<PlayerBuilding>>)routes.Require("/rotate");
		public static readonly EventTemplate<IStore<PlayerBuilding>> DROPPED = (EventTemplate<IStore<PlayerBuilding>>)routes.Require("/dropped");
		public static readonly EventTemplate<IStore<PlayerBuilding>> DESTROY = (EventTemplate<IStore<PlayerBuilding>>)routes.Require("/destroy");
		public static readonly EventTemplate<IStore<PlayerBuilding>> CONTRACTS_START = (EventTemplate<IStore<PlayerBuilding>>)routes.Require("/contracts/start");
		public static readonly EventTemplate<IStore<PlayerBuilding>> CONTRACTS_DONE = (EventTemplate<IStore<PlayerBuilding>>)routes.Require("/contracts/done");
	}
}
