// Stand-in for NodeCanvas / ParadoxNotion (graph and task framework), plain.
namespace NodeCanvas.Framework
{
	public abstract class Task
	{
		protected virtual string info
		{
			get { return GetType().Name; }
		}
	}
}
