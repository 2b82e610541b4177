namespace System {
  public static class ClonableUtils {
    /// <summary>
    ///   Performs a typed clone operation on object that can lead to the InvalidCastException
    /// </summary>
    /// <returns>The clone object.</returns>
    /// <param name="cloneable">Cloneable object.</param>
    /// <typeparam name="T">Clone type.</typeparam>
    public static T CloneAs<T>(this T cloneable) where T : class, ICloneable {
      // A clone of a different type causes the cast to throw InvalidCastException; null input
      // gives null.
      return cloneable != null ? (T)cloneable.Clone() : (T)null;
    }

    public static void Clone<T>(this T cloneable, out T value) where T : class, ICloneable {
      if (cloneable == null) {
        value = null;
      } else {
        value = (T)cloneable.Clone();
      }
    }
  }
}
