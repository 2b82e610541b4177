/*
 * Priority queue of node objects with double priorities: enqueue, dequeue, peek at First, update
 * or remove a node, and report Count and MaxSize.
 */
using System.Collections;
using System.Collections.Generic;

namespace Priority_Queue
{
    public interface IPriorityQueue<T> : IEnumerable<T> where T : PriorityQueueNode
    {
        void Remove(T node);
        void UpdatePriority(T node, double priority);
        void Enqueue(T node, double priority);
        T Dequeue();
        T First { get; }
        int Count { get; }
        int MaxSize { get; }
        void Clear();
        bool Contains(T node);
    }
}
