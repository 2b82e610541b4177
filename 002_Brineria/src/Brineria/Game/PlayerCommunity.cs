/*
 * Holds the player that owns this community and a list of players, which starts empty and is
 * exposed for callers to fill.
 */
using System.Collections.Generic;

namespace Brineria.Game
{
	public class PlayerCommunity : IHavePlayer
	{
		protected Player player;

		protected List<Player> players;

		public PlayerCommunity(Player player)
		{
			this.player = player;
			players = new List<Player>();
		}

		public Player Player { get { return player; } }

		public List<Player> Players { get { return players; } }
	}
}
