/*
 * Extension helpers over IObjectWithTags and IHaveTags: any-of tag checks, null-tolerant emptiness
 * tests, subset and overlap wrappers, and tag add and remove. Null containers return false or
 * empty instead of throwing. Enumerate and Try return a shared empty ObjectWithTags in place of
 * null. Add and remove work only when the container is an ObjectWithTags, and log an error
 * otherwise.
 */
using UnityEngine;

namespace Brineria
{

	public static class TagUtility
	{
		/// <summary>
		/// Every null-receiver call to Enumerate or Try returns this same instance, so adding to it
		/// changes it for all later calls.
		/// </summary>
		static readonly ObjectWithTags empty = new ObjectWithTags();
		
		/// <summary>
		/// These overloads return true if any one of the given tags is present, checked in argument
		/// order.
		/// </summary>
		public static bool HasTag(this IObjectWithTags contianer, Tag x1)
		{
			if (contianer == null) return false;
			if (contianer.Contains(x1)) return true;
			return false;
		}

		public static bool HasTag(this IObjectWithTags contianer, Tag x1, Tag x2)
		{
			if (contianer == null) return false;
			if (contianer.Contains(x1) == true) return true;
			if (contianer.Contains(x2) == true) return true;
			return false;
		}

		public static bool HasTag(this IObjectWithTags contianer, Tag x1, Tag x2, Tag x3)
		{
			if (contianer == null) return false;
			if (contianer.Contains(x1) == true) return true;
			if (contianer.Contains(x2) == true) return true;
			if (contianer.Contains(x3) == true) return true;
			return false;
		}

		public static bool HasTag(this IObjectWithTags contianer, Tag x1, Tag x2, Tag x3, Tag x4)
		{
			if (contianer == null) return false;
			if (contianer.Contains(x1) == true) return true;
			if (contianer.Contains(x2) == true) return true;
			if (contianer.Contains(x3) == true) return true;
			if (contianer.Contains(x4) == true) return true;
			return false;
		}

		/// <summary>
		/// A null tags array, an empty one or a null container all return false.
		/// </summary>
		public static bool HasTag(this IObjectWithTags contianer, params Tag[] tags)
		{
			if (tags == null) return false;
			if (contianer == null) return false;
			for (int i = 0, n = tags.Length; i < n; ++i)
				if (contianer.Contains(tags[i])) return true;

			return false;
		}

		/// <summary>
		/// If x1 is present, this runs the callback and returns null. Since a null receiver returns
		/// null without running its callback, chaining works like else-if: `c.IfContainsFirst(a,
		/// A).IfContainsFirst(b, B)` runs only A when both tags are present.
		/// </summary>
		public static IObjectWithTags IfContainsFirst(this IObjectWithTags contianer, Tag x1, System.Action callback)
		{
			if (contianer == null) return null;
			if (contianer.Contains(x1))
			{
				callback();
				return null;
			}

			return contianer;
		}

		public static bool IsEmpty(this IObjectWithTags source)
		{
			if (source == null) return true;
			if (source.Count < 1) return true;
			return false;
		}

		/// <summary>
		/// A null x counts as a subset of anything. A non-empty x against a null y is false.
		/// </summary>
		static public bool IsSubsetOf(IObjectWithTags x, IObjectWithTags y)
		{
			// if x is empty, it's pass
			return x == null ? true : x.IsSubsetOf(y);
		}

		static public bool Overlaps(IObjectWithTags x, IObjectWithTags y)
		{
			return x != null ? x.Overlaps(y) : false;
		}
		
		public static ObjectWithTags Enumerate(this ObjectWithTags instance)
		{
			return instance ?? empty;
		}
		
		public static ObjectWithTags Try(this ObjectWithTags instance)
		{
			return instance ?? empty;
		}
		
		/// <summary>
		/// Both a null source and a null Tags collection return false.
		/// </summary>
		public static bool HasTag(this IHaveTags source, Tag value)
		{
			if (source == null) return false;
			
			var tags = source.Tags;
			return tags != null && tags.Contains(value);
		}
		public static bool HasTag(this IHaveTags source, Tag a, Tag b)
		{
			if (source == null) return false;
			
			var tags = source.Tags;
			return tags != null && (tags.Contains(a) || tags.Contains(b));
		}
		public static bool HasTag(this IHaveTags source, params Tag[] values)
		{
			if (source == null) return false;
			if (values == null || values.Length <= 0) return false;

			var tags = source.Tags;
			if (tags == null) return false;
			
			for (int i = 0, n = values.Length; i < n; ++i)
				if (tags.Contains(values[i])) return true;
			
			return false;
		}
		
		/// <summary>
		/// Does nothing when Tags is null or already holds the value. Only an ObjectWithTags can be
		/// changed, and any other implementation logs an error.
		/// </summary>
		public static void AddTag(this IHaveTags source, Tag value)
		{
			if (source == null || source.Tags == null) return;
			if (source.HasTag(value)) return;
			
			var container = source.Tags as ObjectWithTags;
			if (container != null)
				container.Add(value);
			else
				Debug.LogError("Can't add tag to " + source);
		}
		/// <summary>
		/// Returns false without logging when there are no tags. If Tags is not an ObjectWithTags,
		/// it logs an error and returns false.
		/// </summary>
		public static bool RemoveTag(this IHaveTags source, Tag value)
		{
			if (source == null) return false;
			
			var tags = source.Tags;
			if (tags == null || tags.Count < 1) return false;
			
			var container = source.Tags as ObjectWithTags;
			if (container != null) return container.Remove(value);
			
			Debug.LogError("Can't remove tag from " + source);
			return false;
			
		}
		
		public static bool IsEmpty(this IHaveTags source)
		{
			if (source == null) return true;
			if (source.Tags == null) return true;
			if (source.Tags.Count == 0) return true;
			return false;
		}
	}
	
}
