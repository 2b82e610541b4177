/*
 * Holds the current Player for the services built on it. InjectEvents ties the player-switch event
 * to OnPlayerSwitch, which stores the player. If no switch has set the field by
 * AfterPropertiesSet, that method fills it from the context's GameService.
 */
using Brineria.Game.Events;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game
{
	public class PlayerAwareService : IInjectable, IEventInjection, IExtension, IInitializingService {

		protected Player player;
		
		public virtual void InjectEvents (IEventDispatcher dispatcher)
		{
			dispatcher.Tie (PlayerEvents.SWITCH, OnPlayerSwitch);
		}

		protected virtual void OnPlayerSwitch(Player value)
		{
			player = value;
		}

		public virtual void Inject(IContext context) {
		}

		public virtual void Extend(IContext context) {
		}

		public virtual void AfterPropertiesSet(IContext context) {
			if (this.player != null) {
				return;
			}

			GameService gameService = context.GetObject<GameService> ();
			if (gameService == null) {
				return;
			}
			Player player = gameService.Player;
			if (player == this.player) {
				return;
			}
			OnPlayerSwitch(player);
		}
	}
}
