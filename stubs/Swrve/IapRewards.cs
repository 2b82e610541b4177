// Stand-in for the Swrve Unity SDK (analytics, push, messaging): accepts and drops, nothing reaches the network.
using System.Collections.Generic;

namespace SwrveUnity
{
	public class IapRewards
	{
		private readonly Dictionary<string, long> currencies = new Dictionary<string, long>();
		private readonly Dictionary<string, long> items = new Dictionary<string, long>();

		public void AddCurrency(string name, long amount)
		{
			currencies[name] = amount;
		}

		public void AddItem(string name, long quantity)
		{
			items[name] = quantity;
		}
	}
}
