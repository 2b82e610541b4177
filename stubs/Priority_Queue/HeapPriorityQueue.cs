// Stand-in for the High-Speed Priority Queue 3.x API, served by OptimizedPriorityQueue's generic queue.
namespace Priority_Queue
{
	public sealed class HeapPriorityQueue<T> where T : PriorityQueueNode
	{
		private readonly GenericPriorityQueue<T, double> queue;

		public HeapPriorityQueue(int maxNodes)
		{
			queue = new GenericPriorityQueue<T, double>(maxNodes);
		}

		public int Count
		{
			get { return queue.Count; }
		}

		public T First
		{
			get { return queue.First; }
		}

		public bool Contains(T node)
		{
			return queue.Contains(node);
		}

		public void Enqueue(T node, double priority)
		{
			queue.Enqueue(node, priority);
		}

		public T Dequeue()
		{
			return queue.Dequeue();
		}

		public void UpdatePriority(T node, double priority)
		{
			queue.UpdatePriority(node, priority);
		}
	}
}
