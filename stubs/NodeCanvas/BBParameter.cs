// Stand-in for NodeCanvas / ParadoxNotion (graph and task framework), plain.
namespace NodeCanvas.Framework
{
	public abstract class BBParameter
	{
	}

	public class BBParameter<T> : BBParameter
	{
		public T value;
	}
}
