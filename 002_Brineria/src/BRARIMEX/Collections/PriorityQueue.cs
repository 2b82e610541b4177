/*
 * Adds a MinPriority switch to BinaryHeap. The switch swaps the heap's comparer between the one it
 * was built with and a ReverseProxyComparer around that comparer, and rebuilds the heap after each
 * real swap.
 */
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
  public class PriorityQueue<T> : BinaryHeap<T>
  {
    public PriorityQueue()
    {
    }

    public PriorityQueue(IComparer<T> comparer) : base(comparer)
    {
    }

    public PriorityQueue(int capacity) : base(capacity)
    {
    }

    public PriorityQueue(int capacity, IComparer<T> comparer) : base(capacity, comparer)
    {
    }

    public PriorityQueue(T[] array) : base(array)
    {
    }

    public PriorityQueue(T[] array, IComparer<T> comparer) : base(array, comparer)
    {
    }

    /// <summary>
    /// Made on the first switch to true and then kept, so later switches reuse the same wrapper
    /// around the comparer that was current then.
    /// </summary>
    private ReverseProxyComparer<T> reverse;

    public bool MinPriority
    {
      get
      {
        return reverse != null && ReferenceEquals(comparer, reverse);
      }
      set
      {
        // Setting the state the heap is already in returns before Heapify, so the heap is not
        // rebuilt. After a real swap, Heapify is needed because the existing order was made with
        // the other comparer.
        if (value)
        {
          if (reverse == null)
          {
            reverse = new ReverseProxyComparer<T>(comparer);
          }
          else if (ReferenceEquals(comparer, reverse))
          {
            return;
          }
          comparer = reverse;
        }
        else
        {
          if (reverse == null)
          {
            return;
          }

          if (!ReferenceEquals(comparer, reverse))
          {
            return;
          }
          comparer = reverse.proxy;
        }
        Heapify();
      }
    }
  }
}
