// Stand-in for the Swrve Unity SDK (analytics, push, messaging): accepts and drops, nothing reaches the network.
namespace SwrveUnity.REST
{
	public class RESTResponse
	{
	}
}
