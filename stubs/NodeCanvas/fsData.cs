// Stand-in for NodeCanvas / ParadoxNotion (graph and task framework), plain.
namespace ParadoxNotion.Serialization.FullSerializer
{
	public sealed class fsData
	{
	}
}
