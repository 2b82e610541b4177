/*
 * A typed IList<T> view over a List<object> taken from ListPool<object>.Lazy, meant to live in a
 * NativeObjectPool. OnAcquire borrows the backing list, and OnReturn gives it back and clears the
 * field. In between, list members forward to that list. Reads use an as cast, so an entry that is
 * not a T reads as null.
 */
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
  public class ProxyList<T> : IList<T>, INativePoolObject where T : class
  {
    public ProxyList()
    {
    }

    public static readonly NativeObjectPool<ProxyList<T>> Lazy = new NativeObjectPool<ProxyList<T>>();

    /// <summary>
    /// Null outside the time between acquire and return, so members such as Count or Add throw
    /// NullReferenceException then.
    /// </summary>
    protected List<object> source;

    #region IEnumerable<T>

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
      return new QuickEnumerators.ListAsEnumeratorGeneric<T>(source);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return new QuickEnumerators.ListAsEnumerator<T>(source);
    }

    #endregion

    #region IList<T>

    public int Count
    {
      get
      {
        return source.Count;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    public T this[int index]
    {
      get
      {
        return source[index] as T;
      }
      set
      {
        source[index] = value;
      }
    }

    public void Add(T item)
    {
      source.Add(item);
    }

    public void Insert(int index, T item)
    {
      source.Insert(index, item);
    }

    public bool Remove(T item)
    {
      return source.Remove(item);
    }

    public void RemoveAt(int index)
    {
      source.RemoveAt(index);
    }

    public void Clear()
    {
      source.Clear();
    }

    public int IndexOf(T item)
    {
      return source.IndexOf(item);
    }

    public bool Contains(T item)
    {
      return source.Contains(item);
    }

    /// <summary>
    /// Writes Count items starting at arrayIndex; the target array must have that much room or its
    /// indexer throws.
    /// </summary>
    public void CopyTo(T[] array, int arrayIndex)
    {
      for (int i = 0, count = source.Count; i < count; i++)
      {
        array[arrayIndex++] = source[i] as T;
      }
    }

    #endregion

    /// <summary>
    /// Returns a public struct enumerator so foreach over a ProxyList&lt;T&gt; avoids boxing; the
    /// item count is fixed when the enumerator is created.
    /// </summary>
    public QuickEnumerators.ListAsEnumerator<T> GetEnumerator()
    {
      return new QuickEnumerators.ListAsEnumerator<T>(source);
    }

    #region Pool

    public void OnAcquire()
    {
      source = ListPool<object>.Lazy.Get();
    }

    /// <summary>
    /// Clearing source after the return stops a second OnReturn from handing the same list back
    /// twice.
    /// </summary>
    public void OnReturn()
    {
      if (source == null)
        return;

      ListPool<object>.Lazy.Return(source);
      source = null;
    }

    #endregion
  }
}
