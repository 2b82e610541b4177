namespace Brineria.ResourceSystem
{
	using System;
	using System.Collections.Generic;
	using BRARIMEX;
	using BRARIMEX.Collections;
	using BRARIMEX.IO;

	/// <summary>
	/// Extension method for resource dependency analyzing.
	/// </summary>
	/// <remarks>
	/// For dependency analyzing, the kernel rule is
	/// a <see cref="IRequireResources" /> should recognize self <b>and</b> theyself's
	/// dependency objects, directly or indirectly.
	/// <para>
	/// The entire-body of "requirements" or called "dependencies" of an object
	/// will be supplied at once, asynchronously (since later part loading require the
	/// the request of earlier), with time analyzing by <see cref="ResourceAnalyze.Attach(ResourceNode,System.Collections.Generic.IEnumerable{object})"/>.
	/// </para>
	/// </remarks>
	public static class ResourceAnalyze
	{
		/// <summary>
		/// Create a <see cref="ResourceNode"/> of <see cref="object"/> for each
		/// instance that implement <see cref="IRequireResources"/> in the provided
		/// list
		/// </summary>
		/// <param name="objects">A list of objects.</param>
		public static ResourceNode CreateTree(IEnumerable<object> objects)
		{
			// The root node's creator is the string "root", which WriteTo prints as is instead of
			// a type name.
			var result = ResourceNode.Create("root");
			Attach(result, objects);
			return result;
		}
		/// <summary>
		/// Create a <see cref="ResourceNode"/> of <see cref="object"/> for each
		/// instance that implement <see cref="IRequireResources"/> in the provided
		/// list
		/// </summary>
		/// <param name="objects">A list of objects.</param>
		public static ResourceNode CreateTree(DynamicArray<object> objects)
		{
			var result = ResourceNode.Create("root");
			Attach(result, objects);
			return result;
		}
		/// <summary>
		/// Create a <see cref="ResourceNode"/> of <see cref="object"/> for each
		/// instance that implement <see cref="IRequireResources"/> in the provided
		/// list, and <see cref="ResourceNode.WriteTo"/> as tree output.
		/// </summary>
		/// <param name="root">The root to supervise the list analysis. The default is <c>"root"</c> as string.</param>
		/// <param name="objects">A list of objects.</param>
		public static void Attach(this ResourceNode root, IEnumerable<object> objects)
		{
			foreach (var item in objects)
			{
				// Nulls and objects that do not implement IRequireResources are skipped silently,
				// so a mixed list can be passed.
				if (item == null)
				{
					continue;
				}
				var provider = item as IRequireResources;
				if (provider == null)
				{
					continue;
				}
				// Each provider writes its own nodes under the shared root; the order of the input
				// list is the order of the children.
				provider.WriteResourceTree(root);
			}
		}
		/// <summary>
		/// Create a <see cref="ResourceNode"/> of <see cref="object"/> for each
		/// instance that implement <see cref="IRequireResources"/> in the provided
		/// list, and <see cref="ResourceNode.WriteTo"/> as tree output.
		/// </summary>
		/// <param name="root">The root to supervise the list analysis. The default is <c>"root"</c> as string.</param>
		/// <param name="objects">A list of objects.</param>
		public static void Attach(this ResourceNode root, DynamicArray<object> objects)
		{
			// Only the first objects.size slots are read; the backing array may be longer.
			for (var i = 0; i < objects.size; i++)
			{
				var item = objects.array[i];
				if (item == null)
				{
					continue;
				}
				var provider = item as IRequireResources;
				if (provider == null)
				{
					continue;
				}
				provider.WriteResourceTree(root);
			}
		}
		/// <summary>
		/// Traverse each sub nodes in <paramref name="root"/> tree and collect all distinct <see cref="AssetUri"/>
		/// by bitcheck of <see cref="AssetUri.project"/> <see cref="AssetUri.shard"/> <see cref="AssetUri.bundle"/> <see cref="AssetUri.asset"/>.
		/// Dependencies appear more than once in <paramref name="root"/> tree will be export disposing duplications.
		/// </summary>
		public static void DistinctUri(this ResourceNode root, HashSet<AssetUri> buffer)
		{
			if(root == null)
			{
				return;
			}
			// Duplicates are removed only by the comparer of the given buffer; a set with default
			// equality may keep URIs that AssetUriEquality treats as equal.
			root.GetTreeLinks(buffer);
		}
		/// <summary>
		/// Traverse each sub nodes in <paramref name="root"/> tree and collect all distinct <see cref="AssetUri"/>
		/// by bitcheck of <see cref="AssetUri.project"/> <see cref="AssetUri.shard"/> <see cref="AssetUri.bundle"/> <see cref="AssetUri.asset"/>.
		/// Dependencies appear more than once in <paramref name="root"/> tree will be export disposing duplications.
		/// </summary>
		public static HashSet<AssetUri> DistinctByUri(this ResourceNode root)
		{
			if (root == null)
			{
				return null;
			}
			// A null root gives null, not an empty set, so callers must check.
			var result = new HashSet<AssetUri>(AssetUriEquality.Default);
			root.GetTreeLinks(result);
			return result;
		}

		/// <summary>
		/// Traverse each sub nodes in <paramref name="root"/> tree and collect all distinct path, which
		/// export duplications are disposed.
		/// <para>The equality comparison is supplied by <paramref name="buffer"/>.</para>
		/// </summary>
		public static void DistinctByPath(this ResourceNode root, HashSet<string> buffer)
		{
			if (root == null)
			{
				return;
			}
			root.GetTreeLinks(buffer);
		}
		/// <summary>
		/// Traverse each sub nodes in <paramref name="root"/> tree and collect all distinct path, which
		/// export duplications are disposed.
		/// <para>The equality comparison is supplied by <paramref name="comparer"/>,
		/// in default is <see cref="StringComparer.OrdinalIgnoreCase"/>.</para>
		/// </summary>
		public static HashSet<string> DistinctByPath(this ResourceNode root, IEqualityComparer<string> comparer = null)
		{
			if (root == null)
			{
				return null;
			}
			// Paths are compared ignoring case unless a comparer is given.
			var result = new HashSet<string>(comparer ?? StringComparer.OrdinalIgnoreCase);
			root.GetTreeLinks(result);
			return result;
		}
	}
}
