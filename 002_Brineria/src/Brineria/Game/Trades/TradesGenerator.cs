/*
 * Base for trade sources: subclasses implement Update to add trades to Player.Trades, and
 * CreateTrade builds a new trade marked IsNew for a job and its owner. Player must be set before
 * use.
 */
using Brineria.Game.Jobs;

namespace Brineria.Game.Trades
{
	public abstract class TradesGenerator
	{
		public Player Player;

		public PlayerTrades PlayerTrades
		{
			get { return Player.Trades; }
		}

		public virtual void Initialize()
		{
		}

		public virtual void Cleanup()
		{
		}

		public abstract void Update();

		protected PlayerTrade CreateTrade(JobEntity jobEntity, object owner)
		{
			PlayerTrade playerTrade = new PlayerTrade()
			{
				entity = jobEntity,
				owner = owner,
				IsNew = true,
			};
			return playerTrade;
		}
	}
}
