/*
 * Records storage-overflow statistics when the expand-storage prompt is shown. It asks the player
 * service for the resize cost and pairs that cost with the products the main player would have
 * received. It then emits StorageEvent.OVERFLOW for that storage.
 */
using Brineria.Game.Commands;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using Brineria.MVCS;

namespace Brineria.Game.Controllers
{
	public class SessionStatsController : IApplicationContextAware, IEventInjection, IService
	{
		protected GameService game;
		
		public SessionStatsController()
		{
		}
		
		public IApplicationContext ApplicationContext
		{
			set { value.AutoWire(ref this.game); }
		}
		
		public void InjectEvents(IEventDispatcher dispatcher)
		{
			dispatcher.Tie<ShowExpandStorageEvent>(this.OnStorageOverflow);
		}
		
		private void OnStorageOverflow(ShowExpandStorageEvent e)
		{
			// If the application context was never set, game is null and the event is ignored.
			if (this.game == null)
			{
				return;
			}
			
			var player = this.game.PlayerService;
			var gameplayer = player.Player;
			var storage = gameplayer.Inventory.GetStorage(e.storageType);

			// This pooled list is returned once SubmitStorageOverflow finishes, so nothing it
			// calls should keep a reference to the price list.
			var overflow = DynamicArray<GameEntityCount>.Lazy.Get();
			player.ResizeStorageCost(storage.type, overflow);
			SubmitStorageOverflow(storage, e.transfer, overflow);
			DynamicArray<GameEntityCount>.Lazy.Return(ref overflow);
		}
		
		private static void SubmitStorageOverflow(
			PlayerStorage storage,
			ICommerceAgent transfer,
            System.Collections.Generic.IList<GameEntityCount> price
		)
		{
			// With no commerce agent, no stats are recorded and no overflow event is emitted.
			if (transfer == null)
			{
				return;
			}
            
            var products = DynamicArray<GameEntityCount>.Lazy.Get();
            transfer.GetProductsByReceiver(GameEntityTransfer.MainPlayer, products);
            storage.stats.SubmitOverflow(products, price);
            DynamicArray<GameEntityCount>.Lazy.Return(ref products);

            StorageEvent.OVERFLOW.Emit(storage);
		}
	}
}
