using System;
using System.Collections.Generic;
using BRARIMEX.Collections;

namespace Brineria.Game.UI.uGUI.Windows.ResourcesWindow
{
	/// <summary>
	/// The resources a player lacks, their price in coins, and what to run once they are bought.
	/// </summary>
	public class NotEnoughResourcesViewModel
	{
		public readonly DynamicArray<GameEntityCount> missingResources = new DynamicArray<GameEntityCount>();

		public int CoinsCost { get; private set; }

		public bool AllowOverflow { get; private set; }

		public Action OnSuccess { get; private set; }

		public void Initialize(IList<GameEntityCount> missed, Action onSuccess, bool allowOverflow)
		{
			missingResources.Clear();
			for (int i = 0; i < missed.Count; i++)
			{
				missingResources.Add(missed[i]);
			}

			CoinsCost = GameBalance.Mono.ExchangeResourcesToCoins(missingResources);
			OnSuccess = onSuccess;
			AllowOverflow = allowOverflow;
		}
	}
}
