// Stand-in for NodeCanvas / ParadoxNotion (graph and task framework), plain.
namespace ParadoxNotion
{
	public class EventData
	{
	}
}
