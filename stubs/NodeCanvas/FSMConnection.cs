// Stand-in for NodeCanvas / ParadoxNotion (graph and task framework), plain.
namespace NodeCanvas.StateMachines
{
	public class FSMConnection
	{
	}
}
