namespace System {
	using System.Collections.Generic;

	public static class CloneableExtensions
	{
		/// <summary> Duplicates an object following the <see cref="ICloneable"/> interface. </summary>
		/// <typeparam name="T"> The object type to receive as a result. </typeparam>
		/// <param name="cloneable"> The object to copy. </param>
		/// <returns> A <see cref="ICloneable"/> object in the form of the required type. </returns>
		public static T CloneAs<T>(this ICloneable cloneable)
			where T: class
		{
			// The typed ICloneable<T> is preferred. Otherwise the untyped clone is cast with "as",
			// which yields null, not an exception, when the clone is not a T.
			return cloneable == null ? null
				: cloneable is ICloneable<T> ? (cloneable as ICloneable<T>).Clone()
				: cloneable.Clone() as T;
		}

		/// <summary> Acts exacly like CloneAs, except it gives out the type of the given object. </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="cloneable"></param>
		/// <returns></returns>
		public static T CloneAsIs<T>(this T cloneable)
			where T: class, ICloneable
		{
			return cloneable == null ? null
				: cloneable is ICloneable<T> ? (cloneable as ICloneable<T>).Clone()
				: cloneable.Clone() as T;
		}

		/// <summary>
		/// Clears current collections and makes a clone from another collection.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="copy"></param>
		/// <param name="other"></param>
		public static void CopyList<T>(this IList<T> copy, IList<T> other)
			where T: ICloneable<T>
		{
			if (copy == null) {
				throw new ArgumentNullException("copy");
			}
			else if (other == null) {
				throw new ArgumentNullException("other");
			}
			// The target is cleared before reading other.Count, so passing the same list as both
			// arguments leaves it empty.
			copy.Clear();
			for (int i = other.Count, j = 0; j < i; j++) {
				// Each element is deep-copied through its own Clone. A null element throws
				// NullReferenceException.
				copy.Add(other[j].Clone());
			}
		}

		/// <summary>
		/// Slightly optimized variation for <see cref="List{T}"/> instances.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="copy"></param>
		/// <param name="other"></param>
		public static void CopyList<T>(this List<T> copy, List<T> other)
			where T: ICloneable<T>
		{
			if (copy == null) {
				throw new ArgumentNullException("copy");
			}
			else if (other == null) {
				throw new ArgumentNullException("other");
			}
			copy.Clear();
			// Taking the source capacity up front means the following Adds never reallocate.
			copy.Capacity = other.Capacity;
			for (int i = other.Count, j = 0; j < i; j++) {
				copy.Add(other[j].Clone());
			}
		}
	}
}
