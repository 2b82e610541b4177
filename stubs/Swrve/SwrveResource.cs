// Stand-in for the Swrve Unity SDK (analytics, push, messaging): accepts and drops, nothing reaches the network.
using System.Collections.Generic;

namespace SwrveUnity.ResourceManager
{
	public class SwrveResource
	{
		public readonly Dictionary<string, string> Attributes;

		public SwrveResource(Dictionary<string, string> attributes)
		{
			Attributes = attributes;
		}
	}
}
