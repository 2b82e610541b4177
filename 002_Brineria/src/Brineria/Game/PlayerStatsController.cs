/*
 * Forwards successful game transfers to the player's stats and clears level-prefixed stat keys
 * after each level-up, doing nothing while no player is set.
 */
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game
{
	public class PlayerStatsController : PlayerAwareService
	{

		public override void InjectEvents(IEventDispatcher dispatcher)
		{
			base.InjectEvents(dispatcher);
			dispatcher.Tie<GameTransferLink>(GameTransferLink.SUCCESS, OnGameTransfer);
			dispatcher.Tie(Player.POST_LEVEL_UP, OnLevelUp);
		}

		private void OnGameTransfer(GameTransferLink transferLink)
		{
			if (player == null)
			{
				return;
			}

			player.stats.SubmitGameTransfer(transferLink);
		}

		private void OnLevelUp()
		{
			if (player == null)
			{
				return;
			}

			player.stats.ClearKeysWithLevelPrefix();
		}

	}
}
