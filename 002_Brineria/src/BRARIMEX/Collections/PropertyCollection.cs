/*
 * A property bag of named values whose backing dictionary is made only on the first write.
 * SetValue is the write path that notifies: a null value removes the name, values are compared
 * with object.Equals, and OnPropertyChanged runs only on a real change. Add, Remove and Clear
 * change the map without notifying. Equality treats a missing dictionary and an empty one as the
 * same.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using BRARIMEX.Reactive;

namespace BRARIMEX.Collections
{
  public class PropertyCollection : ReactiveObjectExpose, IEnumerable<KeyValuePair<string, object>>, IPropertyCollection, IEquatable<PropertyCollection>
  {
    public PropertyCollection()
    {
    }

    /// <summary>
    /// An enumerator of a shared empty dictionary stands in when there is no dictionary, so
    /// enumerating an unused bag needs no new dictionary.
    /// </summary>
    protected static readonly Dictionary<string, object>.Enumerator EmptyEnumerator = new Dictionary<string, object>().GetEnumerator();

    IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator()
    {
      return (dictionary != null ? dictionary.GetEnumerator() : (IEnumerator<KeyValuePair<string, object>>)EmptyEnumerator);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return (dictionary != null ? dictionary.GetEnumerator() : (IEnumerator)EmptyEnumerator);
    }

    /// <summary>
    /// Stays null until LazyDictionary, Add or SetValue needs it, and is set back to null on
    /// dispose.
    /// </summary>
    protected IDictionary<string, object> dictionary;

    public IDictionary<string, object> Dictionary
    {
      get
      {
        return dictionary;
      }
    }

    public IDictionary<string, object> LazyDictionary
    {
      get
      {
        return dictionary ?? (dictionary = new Dictionary<string, object>());
      }
    }

    public virtual int Count
    {
      get
      {
        return dictionary != null ? dictionary.Count : 0;
      }
    }

    /// <summary>
    /// A missing name reads as null. SetValue never stores null, so a name set to null reads the
    /// same way.
    /// </summary>
    public virtual object this[string name]
    {
      get
      {
        if (IsEmpty())
          return null;
        object value;
        dictionary.TryGetValue(name, out value);
        return value;
      }
      set
      {
        SetValue(name, value);
      }
    }

    /// <summary>
    /// Goes through LazyDictionary so the map is made on demand. It sends no change notification,
    /// and with the default Dictionary a duplicate key throws ArgumentException.
    /// </summary>
    public void Add(string key, object value)
    {
      LazyDictionary.Add(key, value);
    }

    public bool Remove(string name)
    {
      return dictionary != null && dictionary.Remove(name);
    }

    public bool SetValue(string name, object value)
    {
      bool changed;
      if (value == null)
      {
        changed = dictionary != null && dictionary.Remove(name);
      }
      else if (dictionary == null)
      {
        Add(name, value);
        changed = true;
      }
      else
      {
        object current;
        if (dictionary.TryGetValue(name, out current))
        {
          // Example: a current boxed 5 and a new 5 are equal by object.Equals, so nothing is
          // written or notified. A new 5L is not equal to 5, so it replaces it.
          changed = !object.Equals(current, value);
          if (changed)
          {
            dictionary[name] = value;
          }
        }
        else
        {
          dictionary.Add(name, value);
          changed = true;
        }
      }

      if (changed)
      {
        OnPropertyChanged(name);
      }
      return changed;
    }

    public virtual bool IsEmpty()
    {
      return IsNullOrEmpty(dictionary);
    }

    public virtual void Clear()
    {
      if (dictionary != null)
      {
        dictionary.Clear();
      }
    }

    public void ReplaceDictionary(IDictionary<string, object> value)
    {
      dictionary = value;
      // Passes a null name because every value may have changed at once.
      OnPropertyChanged((string)null);
    }

    public virtual bool Equals(PropertyCollection other)
    {
      if (other == null)
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      // Example: a bag never written to (null dictionary) equals a bag whose entries were all
      // cleared, because AreEqual treats null and empty alike.
      return AreEqual(dictionary, other.dictionary);
    }

    public override string ToString()
    {
      if (dictionary == null)
      {
        return string.Empty;
      }

      var builder = new StringBuilder();
      foreach (var kv in dictionary)
      {
        builder.AppendLine(kv.Key + ": " + kv.Value);
      }

      return builder.ToString();
    }

    protected static bool IsNullOrEmpty(IDictionary<string, object> dictionary)
    {
      return dictionary == null || dictionary.Count <= 0;
    }

    protected static bool AreEqual(IDictionary<string, object> x, IDictionary<string, object> y)
    {
      if (ReferenceEquals(x, y))
      {
        return true;
      }

      if (x == null)
      {
        return IsNullOrEmpty(y);
      }
      if (y == null)
      {
        return IsNullOrEmpty(x);
      }
      if (x.Count != y.Count)
      {
        return false;
      }

      // With equal counts, every key of x being found in y with an equal value is enough, since y
      // can then hold no extra keys.
      object other;
      foreach (var kv in x)
      {
        if (!y.TryGetValue(kv.Key, out other))
        {
          return false;
        }

        if (!object.Equals(kv.Value, other))
        {
          return false;
        }
      }

      return true;
    }

    #region Utilities

    /// <summary>
    /// Unlike the GetEnum extension, a null value gives default(T), not unknownValue. A string is
    /// checked as a member name and then parsed; other values go to Enum.IsDefined as they are, and
    /// an undefined value gives unknownValue.
    /// </summary>
    protected static T AsEnum<T>(object value, [Optional]T unknownValue) where T : struct
    {
      if (value == null)
      {
        return default(T);
      }

      if (value is T)
      {
        return (T)value;
      }

      Type type = typeof(T);
      return Enum.IsDefined(type, value) ? (T)(value is string ? Enum.Parse(type, (string)value) : value) : unknownValue;
    }

    protected static T AsValue<T>(object value, [Optional]T unknownValue) where T : struct
    {
      if (value == null)
      {
        return default(T);
      }

      if (value is T)
      {
        return (T)value;
      }

      // This cast is an unbox, so it works only for the exact boxed type. Example: a boxed 5L with
      // T = int throws InvalidCastException, and unknownValue is returned.
      try
      {
        return (T)value;
      }
      catch (Exception)
      {
        return unknownValue;
      }
    }

    /// <summary>
    /// Entries are cleared and the map released only when disposing is true.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      if (!disposing)
      {
        return;
      }

      Clear();
      dictionary = null;
    }

    #endregion
  }
}
