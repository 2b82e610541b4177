/*
 * Struct enumerators that foreach can use without allocating. Each one is also its own enumerable:
 * its public GetEnumerator returns a copy of itself, so foreach binds to the struct pattern and
 * never boxes. The Enumerate extension overloads pick the matching struct for arrays, List<T>,
 * other IList<T>, HashSet<T>, Dictionary and its Values. The index-based ones fix their end bound
 * when built and treat a null collection as empty by using count -1. The wrapper ones hold a
 * library enumerator and check for a null collection in MoveNext.
 */
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
  public static class QuickEnumerators
  {
    /// <summary>
    /// Non-generic enumerator over an array or part of one. Its explicit IEnumerable path boxes a
    /// new copy that starts from the beginning.
    /// </summary>
    public struct ArrayEnumerator<T> : IEnumerator, IEnumerable
    {
      /// <summary>
      /// count is the bound that MoveNext compares the absolute index with, and offset is where
      /// Reset starts again.
      /// </summary>
      int count;
      int index;
      int offset;
      T[] collection;

      public ArrayEnumerator(T[] collection)
      {
        index = -1;
        offset = 0;
        this.collection = collection;
        // For a null array count is -1, so the first MoveNext moves index to 0, which is not below
        // -1, and the walk is empty.
        count = collection != null ? collection.Length : -1;
      }

      public ArrayEnumerator(T[] collection, int offset, int count)
      {
        // index starts one before offset so that the first MoveNext lands on offset; no null or
        // range check is made here.
        index = offset - 1;
        this.count = count;
        this.offset = offset;
        this.collection = collection;
      }

      #region IEnumerator

      object IEnumerator.Current { get { return collection[index]; } }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return new ArrayEnumerator<T>(collection, offset, count);
      }

      #endregion

      /// <summary>
      /// Returns a copy, so a foreach over it advances the copy and leaves this value where it was.
      /// </summary>
      public ArrayEnumerator<T> GetEnumerator()
      {
        return this;
      }

      /// <summary>
      /// Valid only after MoveNext has returned true. Before that, index is offset - 1, so with
      /// offset 0 the array indexer throws.
      /// </summary>
      public T Current { get { return collection[index]; } }

      public bool MoveNext()
      {
        return (++index) < count;
      }

      public void Reset()
      {
        index = offset - 1;
      }

      public void Dispose()
      {
      }
    }

    /// <summary>
    /// Walks an array the same way as ArrayEnumerator but also implements IEnumerator&lt;T&gt;, so
    /// it can be passed wherever the generic interfaces are required.
    /// </summary>
    public struct ArrayEnumeratorGeneric<T> : IEnumerable<T>, IEnumerator<T>
    {
      int count;
      int index;
      int offset;
      T[] collection;

      public ArrayEnumeratorGeneric(T[] collection)
      {
        index = -1;
        offset = 0;
        this.collection = collection;
        count = collection != null ? collection.Length : -1;
      }

      public ArrayEnumeratorGeneric(T[] collection, int offset, int count)
      {
        index = offset - 1;
        this.count = count;
        this.offset = offset;
        this.collection = collection;
      }


      #region IEnumerator

      object IEnumerator.Current { get { return collection[index]; } }

      IEnumerator IEnumerable.GetEnumerator()
      {
        // The non-generic path returns the non-generic struct, boxed, over the same slice.
        return new ArrayEnumerator<T>(collection, offset, count);
      }

      #endregion

      #region IEnumerator<T>

      /// <summary>
      /// Boxes a new copy at the start of the same part of the array, not at this instance's
      /// current position.
      /// </summary>
      IEnumerator<T> IEnumerable<T>.GetEnumerator()
      {
        return new ArrayEnumeratorGeneric<T>(collection, offset, count);
      }

      public ArrayEnumeratorGeneric<T> GetEnumerator()
      {
        return this;
      }

      public T Current { get { return collection[index]; } }

      public bool MoveNext()
      {
        return (++index) < count;
      }

      public void Reset()
      {
        index = offset - 1;
      }

      public void Dispose()
      {
      }

      #endregion
    }

    /// <summary>
    /// Walks a List&lt;T&gt; by index up to the count read at construction or Reset. It has no
    /// version check, so changes to the list during the walk are not detected.
    /// </summary>
    public struct ListEnumerator<T> : IEnumerator, IEnumerable
    {
      int count;
      int index;
      List<T> collection;

      public ListEnumerator(List<T> collection)
      {
        index = -1;
        this.collection = collection;
        count = collection != null ? collection.Count : -1;
      }

      #region List

      object IEnumerator.Current { get { return collection[index]; } }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return new ListEnumerator<T>(collection);
      }

      #endregion

      public ListEnumerator<T> GetEnumerator()
      {
        return this;
      }

      public T Current { get { return collection[index]; } }

      public bool MoveNext()
      {
        return (++index) < count;
      }

      /// <summary>
      /// Reads Count again, so items added since construction are visited on the next pass.
      /// </summary>
      public void Reset()
      {
        index = -1;
        count = collection != null ? collection.Count : -1;
      }

      public void Dispose()
      {
      }
    }

    /// <summary>
    /// Reads a List&lt;object&gt; as T. The typed Current uses an as cast, so an item of another
    /// type comes back as null; the non-generic Current returns the raw object.
    /// </summary>
    public struct ListAsEnumerator<T> : IEnumerator, IEnumerable where T : class
    {
      int count;
      int index;
      List<object> collection;

      public ListAsEnumerator(List<object> collection)
      {
        index = -1;
        this.collection = collection;
        count = collection != null ? collection.Count : -1;
      }

      #region List

      object IEnumerator.Current { get { return collection[index]; } }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return new ListAsEnumerator<T>(collection);
      }

      #endregion

      public ListAsEnumerator<T> GetEnumerator()
      {
        return this;
      }

      public T Current { get { return collection[index] as T; } }

      public bool MoveNext()
      {
        return (++index) < count;
      }

      public void Reset()
      {
        index = -1;
        count = collection != null ? collection.Count : -1;
      }

      public void Dispose()
      {
      }
    }

    /// <summary>
    /// Generic form of ListAsEnumerator, which ProxyList returns for IEnumerable&lt;T&gt;. Its
    /// non-generic GetEnumerator hands back the non-generic struct.
    /// </summary>
    public struct ListAsEnumeratorGeneric<T> : IEnumerable<T>, IEnumerator<T> where T : class
    {
      int count;
      int index;
      List<object> collection;

      public ListAsEnumeratorGeneric(List<object> collection)
      {
        index = -1;
        this.collection = collection;
        count = collection != null ? collection.Count : -1;
      }

      #region List

      object IEnumerator.Current { get { return collection[index]; } }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return new ListAsEnumerator<T>(collection);
      }

      IEnumerator<T> IEnumerable<T>.GetEnumerator()
      {
        return new ListAsEnumeratorGeneric<T>(collection);
      }

      #endregion

      public ListAsEnumeratorGeneric<T> GetEnumerator()
      {
        return this;
      }

      public T Current { get { return collection[index] as T; } }

      public bool MoveNext()
      {
        return (++index) < count;
      }

      public void Reset()
      {
        index = -1;
        count = collection != null ? collection.Count : -1;
      }

      public void Dispose()
      {
      }
    }

    /// <summary>
    /// Index-based walk over any IList&lt;T&gt; through the interface indexer. Enumerate picks it
    /// for values whose static type is IList&lt;T&gt;.
    /// </summary>
    public struct AnyListEnumerator<T> : IEnumerator, IEnumerable
    {
      int count;
      int index;
      IList<T> collection;

      public AnyListEnumerator(IList<T> collection)
      {
        index = -1;
        this.collection = collection;
        count = collection != null ? collection.Count : -1;
      }

      #region IList

      object IEnumerator.Current { get { return collection[index]; } }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return new AnyListEnumerator<T>(collection);
      }

      #endregion

      public AnyListEnumerator<T> GetEnumerator()
      {
        return this;
      }

      public T Current { get { return collection[index]; } }

      public bool MoveNext()
      {
        return (++index) < count;
      }

      public void Reset()
      {
        index = -1;
        count = collection != null ? collection.Count : -1;
      }

      public void Dispose()
      {
      }
    }

    /// <summary>
    /// Wraps the set's own struct enumerator, so unlike the index-based walks it keeps the set's
    /// version check.
    /// </summary>
    public struct HashSetEnumerator<T> : IEnumerator, IEnumerable
    {
      HashSet<T> collection;
      /// <summary>
      /// A mutable struct kept as a field, so each MoveNext advances this stored enumerator and not
      /// a copy of it.
      /// </summary>
      HashSet<T>.Enumerator enumerator;

      public HashSetEnumerator(HashSet<T> collection)
      {
        this.collection = collection;
        // For a null set the default enumerator stands in; MoveNext does not call it.
        enumerator = collection != null ? collection.GetEnumerator() : default(HashSet<T>.Enumerator);
      }

      #region IEnumerator

      object IEnumerator.Current { get { return enumerator.Current; } }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return new HashSetEnumerator<T>(collection);
      }

      #endregion

      public HashSetEnumerator<T> GetEnumerator()
      {
        return this;
      }

      public T Current { get { return enumerator.Current; } }

      public bool MoveNext()
      {
        return collection != null && enumerator.MoveNext();
      }

      public void Reset()
      {
        enumerator = collection != null ? collection.GetEnumerator() : default(HashSet<T>.Enumerator);
      }

      public void Dispose()
      {
      }
    }


    /// <summary>
    /// Overload resolution picks the most specific match, so an array uses this overload rather
    /// than the IList&lt;T&gt; one.
    /// </summary>
    public static ArrayEnumerator<T> Enumerate<T>(this T[] collection)
    {
      return new ArrayEnumerator<T>(collection);
    }

    public static ListEnumerator<T> Enumerate<T>(this List<T> collection)
    {
      return new ListEnumerator<T>(collection);
    }

    public static AnyListEnumerator<T> Enumerate<T>(this IList<T> collection)
    {
      return new AnyListEnumerator<T>(collection);
    }

    public static HashSetEnumerator<T> Enumerate<T>(this HashSet<T> collection)
    {
      return new HashSetEnumerator<T>(collection);
    }

    /// <summary>
    /// Returns a struct over the key-value pairs; a null dictionary gives no items.
    /// </summary>
    public static DictionaryEnumerator<TKey, TValue> Enumerate<TKey, TValue>(this Dictionary<TKey, TValue> collection)
    {
      return new DictionaryEnumerator<TKey, TValue>(collection);
    }

    public static DictionaryValuesEnumerator<TKey, TValue> Enumerate<TKey, TValue>(this Dictionary<TKey, TValue>.ValueCollection collection)
    {
      return new DictionaryValuesEnumerator<TKey, TValue>(collection);
    }

    /// <summary>
    /// Key-value walk holding the dictionary's struct enumerator, with the same null handling as
    /// HashSetEnumerator.
    /// </summary>
    public struct DictionaryEnumerator<TKey, TValue> : IEnumerator, IEnumerable
    {
      Dictionary<TKey, TValue> collection;
      Dictionary<TKey, TValue>.Enumerator enumerator;

      public DictionaryEnumerator(Dictionary<TKey, TValue> collection)
      {
        this.collection = collection;
        enumerator = collection != null ? collection.GetEnumerator() : default(Dictionary<TKey, TValue>.Enumerator);
      }

      #region IEnumerator

      object IEnumerator.Current { get { return enumerator.Current; } }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return new DictionaryEnumerator<TKey, TValue>(collection);
      }

      #endregion

      public DictionaryEnumerator<TKey, TValue> GetEnumerator()
      {
        return this;
      }

      public KeyValuePair<TKey, TValue> Current { get { return enumerator.Current; } }

      public bool MoveNext()
      {
        return collection != null && enumerator.MoveNext();
      }

      public void Reset()
      {
        enumerator = collection != null ? collection.GetEnumerator() : default(Dictionary<TKey, TValue>.Enumerator);
      }

      public void Dispose()
      {
      }
    }

    /// <summary>
    /// Walks only a dictionary's values, through the value collection's own enumerator.
    /// </summary>
    public struct DictionaryValuesEnumerator<TKey, TValue> : IEnumerator, IEnumerable
    {
      Dictionary<TKey, TValue>.ValueCollection collection;
      Dictionary<TKey, TValue>.ValueCollection.Enumerator enumerator;

      public DictionaryValuesEnumerator(Dictionary<TKey, TValue>.ValueCollection collection)
      {
        this.collection = collection;
        enumerator = collection != null ? collection.GetEnumerator() : default(Dictionary<TKey, TValue>.ValueCollection.Enumerator);
      }

      #region IEnumerator

      object IEnumerator.Current { get { return enumerator.Current; } }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return new DictionaryValuesEnumerator<TKey, TValue>(collection);
      }

      #endregion

      public DictionaryValuesEnumerator<TKey, TValue> GetEnumerator()
      {
        return this;
      }

      public TValue Current { get { return enumerator.Current; } }

      public bool MoveNext()
      {
        return collection != null && enumerator.MoveNext();
      }

      /// <summary>
      /// With a null collection the enumerator is left as it is; MoveNext still returns false
      /// because it checks the collection first.
      /// </summary>
      public void Reset()
      {
        if (collection != null)
        {
          enumerator = collection.GetEnumerator();
        }
      }
      public void Dispose()
      {
      }
    }

    /// <summary>
    /// Adapts any non-generic IEnumerator to a typed Current by applying an as cast to each item as
    /// it is reached. Items of another type read as null, while MoveNext still returns true for
    /// them.
    /// </summary>
    public struct AsEnumerator<T> : IEnumerator where T : class
    {
      IEnumerator enumerator;
      /// <summary>
      /// Holds the cast item; it is null before the first MoveNext and after the end is reached.
      /// </summary>
      public T current;

      public AsEnumerator(IEnumerator enumerator)
      {
        this.current = null;
        this.enumerator = enumerator;
      }

      #region IEnumerator

      object IEnumerator.Current
      {
        get
        {
          return current;
        }
      }

      #endregion

      public AsEnumerator<T> GetEnumerator()
      {
        return this;
      }

      public T Current { get { return current; } }

      public bool MoveNext()
      {
        if (enumerator.MoveNext())
        {
          current = enumerator.Current as T;
          return true;
        }
        else
        {
          current = null;
          return false;
        }
      }

      /// <summary>
      /// Resets only the wrapped enumerator; current keeps its last value until the next MoveNext.
      /// </summary>
      public void Reset()
      {
        enumerator.Reset();
      }

      public void Dispose()
      {
      }
    }
  }
}
