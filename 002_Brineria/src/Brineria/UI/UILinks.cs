/*
 * Builds a map from names to objects out of every descendant of a root and hands it to a links
 * store. A UILinksStore gets its root bound first, and Initialize runs last, so it already sees
 * the new links.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brineria.UI
{
	/// <summary>
	/// Fills a links store with the objects below a root, keyed by name; the nearest object wins
	/// when names repeat.
	/// </summary>
	public static class UILinks
	{
		public static void InitLinks(IUILinks links, GameObject root)
		{
			if (links == null)
			{
				throw new ArgumentNullException("links");
			}

			if (!root)
			{
				throw new ArgumentNullException("root", links.GetType().Name + " needs a root object");
			}

			var store = links as UILinksStore;
			if (store != null)
			{
				store.GameObject = root;
			}

			links.Links = Collect(root);
			links.Initialize();
		}

		public static bool TryInitLinks(IUILinks links, GameObject root)
		{
			if (links == null || !root)
			{
				return false;
			}

			InitLinks(links, root);
			return true;
		}

		private static Dictionary<string, GameObject> Collect(GameObject root)
		{
			var result = new Dictionary<string, GameObject>();
			var queue = new Queue<Transform>();
			queue.Enqueue(root.transform);

			// The walk is breadth-first, so shallower objects are added before deeper ones. A
			// repeated name keeps the shallowest match, and ties go to the earlier sibling; the
			// root itself is never keyed.
			while (queue.Count > 0)
			{
				var parent = queue.Dequeue();
				for (int i = 0, count = parent.childCount; i < count; i++)
				{
					var child = parent.GetChild(i);
					if (!result.ContainsKey(child.name))
					{
						result.Add(child.name, child.gameObject);
					}

					queue.Enqueue(child);
				}
			}

			return result;
		}
	}
}
