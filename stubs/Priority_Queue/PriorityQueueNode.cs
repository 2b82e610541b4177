// Stand-in for the High-Speed Priority Queue 3.x API, served by OptimizedPriorityQueue's generic queue.
namespace Priority_Queue
{
	public class PriorityQueueNode : GenericPriorityQueueNode<double>
	{
	}
}
