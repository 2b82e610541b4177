// Stand-in for the Swrve Unity SDK (analytics, push, messaging): accepts and drops, nothing reaches the network.
using System.Collections.Generic;

namespace SwrveUnity.ResourceManager
{
	/// <summary>
	/// Holds the user resources fetched from Swrve; with no server reached it stays empty.
	/// </summary>
	public class SwrveResourceManager
	{
		public Dictionary<string, SwrveResource> UserResources { get; } = new Dictionary<string, SwrveResource>();
	}
}
