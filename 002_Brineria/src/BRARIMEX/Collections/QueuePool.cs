/*
 * Pool of Queue<T> with a shared Lazy instance. Its static constructor clears each returned queue
 * and registers a factory that makes empty queues.
 */
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
  public sealed class QueuePool<T> : NativeObjectPool<Queue<T>>
  {
    public QueuePool()
    {
    }

    public QueuePool(int capacity) : base(capacity)
    {
    }

    public static readonly QueuePool<T> Lazy = new QueuePool<T>();

    static QueuePool()
    {
      onReturnGlobal = x => { x.Clear(); };
      Factory.Initialize<Queue<T>>(() => new Queue<T>());
    }
  }
}
