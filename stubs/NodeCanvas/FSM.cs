// Stand-in for NodeCanvas / ParadoxNotion (graph and task framework), plain.
using NodeCanvas.Framework;

namespace NodeCanvas.StateMachines
{
	public class FSM : Graph
	{
	}
}
