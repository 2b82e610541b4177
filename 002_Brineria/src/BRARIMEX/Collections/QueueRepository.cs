/*
 * Adapts Queue and Queue<T> to the pool repository interfaces, so a pool built on one hands out
 * stored objects first in, first out. Every deposit is accepted and returns true, and every
 * withdraw is a Dequeue.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
  public class QueueRepository : Queue, IPoolRepository
  {
    public QueueRepository()
    {
    }

    public QueueRepository(int capacity) : base(capacity)
    {
    }

    public QueueRepository(ICollection collection) : base(collection)
    {
    }

    #region IPoolRepository

    public bool Deposit(object value)
    {
      Enqueue(value);
      return true;
    }

    public object Withdraw()
    {
      // Dequeue on an empty queue throws InvalidOperationException, so callers check Count first,
      // as QuickObjectPool.Get does.
      return Dequeue();
    }

    public bool DepositObject(object value)
    {
      Enqueue(value);
      return true;
    }

    public object WithdrawObject()
    {
      return Dequeue();
    }

    #endregion
  }

  public class QueueRepository<T> : Queue<T>, IPoolRepository, IPoolRepository<T>
  {
    public QueueRepository()
    {
    }

    public QueueRepository(int capacity) : base(capacity)
    {
    }

    public QueueRepository(IEnumerable<T> collection) : base(collection)
    {
    }

    #region IPoolRepository

    public bool Deposit(T value)
    {
      Enqueue(value);
      return true;
    }

    public T Withdraw()
    {
      return Dequeue();
    }

    public bool DepositObject(object value)
    {
      // Only values of type T are accepted; any other type is rejected with an ArgumentException
      // naming the value's type and this collection.
      if (!(value is T))
      {
        throw new ArgumentException(string.Format("Can't store value of {0} type in collection {1}.", value.GetType(), this));
      }

      Enqueue((T)value);
      return true;
    }

    public object WithdrawObject()
    {
      return Dequeue();
    }

    void IPoolRepository.Clear()
    {
      Clear();
    }

    #endregion
  }

}
