/*
 * Readers for any IPropertyCollection that accept a null collection. They fetch a value by name
 * through the indexer and convert it the way PropertyCollection's protected helpers do; TryClear
 * is a Clear that accepts null.
 */
using System;
using System.Runtime.InteropServices;

namespace BRARIMEX.Collections
{
  public static class PropertyCollectionExtensions
  {
    #region Accessor

    /// <summary>
    /// A null collection, a missing name or a null value all give defaultValue. A stored string is
    /// parsed only if T defines a member with that name; otherwise the result is defaultValue.
    /// </summary>
    public static T GetEnum<T>(this IPropertyCollection instance, string name, [Optional]T defaultValue) where T : struct
    {
      if (instance == null)
      {
        return defaultValue;
      }

      object value = instance[name];
      if (value == null)
      {
        return defaultValue;
      }

      if (value is T)
      {
        return (T)value;
      }

      return Enum.IsDefined(typeof(T), value) ? (T)(value is string ? Enum.Parse(typeof(T), (string)value) : value) : defaultValue;
    }

    public static T GetValue<T>(this IPropertyCollection instance, string name, [Optional]T defaultValue) where T : struct
    {
      if (instance == null)
      {
        return defaultValue;
      }

      object value = instance[name];
      if (value == null)
      {
        return defaultValue;
      }

      if (value is T)
      {
        return (T)value;
      }

      // This is only an unbox, so a boxed 5L read as int fails and defaultValue is returned.
      try
      {
        return (T)value;
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static object GetObject(this IPropertyCollection instance, string name)
    {
      return instance != null ? instance[name] : null;
    }

    #endregion

    public static void TryClear(this PropertyCollection instance)
    {
      if (instance != null)
      {
        instance.Clear();
      }
    }
  }
}
