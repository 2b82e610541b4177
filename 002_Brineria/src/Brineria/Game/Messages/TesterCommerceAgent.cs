using System.Collections.Generic;
using Brineria.Game.Jobs;
using BRARIMEX.Collections;

namespace Brineria.Game.Messages
{
	/// <summary>
	/// Books the price of jobs the automation means to start, so that together they never ask for
	/// more than the player has.
	/// </summary>
	public class TesterCommerceAgent
	{
		protected readonly Player player;
		protected readonly List<JobEntity> booked = new List<JobEntity>();

		public TesterCommerceAgent(Player player)
		{
			this.player = player;
		}

		/// <summary>
		/// Books the job when the player can pay it on top of what is booked; otherwise lists what
		/// is lacking and books nothing.
		/// </summary>
		public bool TryAdd(JobEntity job, DynamicArray<GameEntityCount> lacking)
		{
			var needed = new Dictionary<GameEntity, int>();
			for (int i = 0; i < booked.Count; i++)
				AddPrice(booked[i], needed);
			AddPrice(job, needed);

			bool enough = true;
			foreach (var pair in needed)
			{
				var count = new GameEntityCount(pair.Key, pair.Value);
				if (player.CanWithdraw(count)) continue;
				enough = false;
				if (lacking != null) lacking.Add(count);
			}

			if (enough)
				booked.Add(job);
			return enough;
		}

		public void Remove(JobEntity job)
		{
			booked.Remove(job);
		}

		static void AddPrice(JobEntity job, Dictionary<GameEntity, int> needed)
		{
			if (job == null || job.price == null) return;
			for (int i = 0; i < job.price.Count; i++)
			{
				int count;
				needed.TryGetValue(job.price[i].entity, out count);
				needed[job.price[i].entity] = count + job.price[i].count;
			}
		}
	}
}
