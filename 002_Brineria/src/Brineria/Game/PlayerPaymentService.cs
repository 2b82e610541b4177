/*
 * Withdraws game entities from the current player and advances quest progress for each successful
 * withdrawal.
 */
using System.Collections.Generic;
using Brineria.Game.Events;
using Brineria.MVCS;
using BRARIMEX;
using Component = Brineria.Game.Player.Component;

namespace Brineria.Game
{
	public class PlayerPaymentService : PlayerAwareService
	{
		public int Withdraw(IList<GameEntityCount> values)
		{
			// Every item is checked before any is taken, so a shortfall leaves the player
			// untouched. Failure returns the complement of the index, so a failure at index 2
			// returns -3; a result of 0 means every item was withdrawn.
			for (int i = 0, n = values.Count; i < n; i++)
			{
				if (!player.CanWithdraw(values[i]))
				{
					return ~i;
				}
			}
            
			for (int i = 0, n = values.Count; i < n; i++)
			{
				var entity = values[i];
				if (player.Withdraw(entity))
				{
					QuestService.Advance(InventoryAdvanceData.WithdrawEntity(entity));
					QuestService.Advance(InventoryAdvanceData.HaveItem(entity));
				}
				else
				{
					return ~i;
				}
			}

			return 0;
		}

		public bool Withdraw(GameEntityCount entity)
		{
			var withdraw = player.Withdraw(entity);
			if (withdraw)
			{
				QuestService.Advance(InventoryAdvanceData.WithdrawEntity(entity));
				QuestService.Advance(InventoryAdvanceData.HaveItem(entity));
			}

			return withdraw;
		}
	}
}
