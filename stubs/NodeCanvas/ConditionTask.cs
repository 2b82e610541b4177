// Stand-in for NodeCanvas / ParadoxNotion (graph and task framework), plain.
namespace NodeCanvas.Framework
{
	public abstract class ConditionTask : Task
	{
		protected virtual bool OnCheck()
		{
			return true;
		}
	}

	public abstract class ConditionTask<T> : ConditionTask where T : class
	{
		public T agent { get; set; }
	}
}
