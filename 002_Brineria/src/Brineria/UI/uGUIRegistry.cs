/*
 * Tracks UI objects in a dictionary keyed by instance ID, usually through the lazily created
 * shared Mono instance, and offers lookups by predicate, name and type plus a bulk render pass.
 * Every lookup scans the values view made once in the constructor, so it sees later adds and
 * removes, and a first match follows dictionary order rather than the order of adds.
 * FullyRenderElements gathers renderer components under every registered window, then renders the
 * initialized ones.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.UI;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Brineria.UI
{
	public class uGUIRegistry
	{
		protected Dictionary<int, uGUI.uGUIObject> uiObjects;
		/// <summary>
		/// A live view of uiObjects' values; it reflects every later change to the dictionary.
		/// </summary>
		protected Dictionary<int, uGUI.uGUIObject>.ValueCollection valueCollection;
		
		public uGUIRegistry()
		{
			uiObjects = new Dictionary<int, uGUI.uGUIObject>();
			valueCollection = uiObjects.Values;
		}

		private static uGUIRegistry _mono;
		/// <summary>
		/// Created on first read and then shared; _mono is assigned nowhere else.
		/// </summary>
		public static uGUIRegistry Mono
		{
			get
			{
				return _mono ?? (_mono = new uGUIRegistry());
			}
		}

		public static T Get<T>() where T : uGUI.uGUIObject
		{
			return Mono.GetObject<T>();
		}

		public Dictionary<int, uGUI.uGUIObject> UIObjects
		{
			get { return uiObjects; }
		}

		/// <summary>
		/// Keyed by instance ID, so adding the same object again only overwrites its entry and
		/// still returns true.
		/// </summary>
		public bool Add(uGUI.uGUIObject uiObject)
		{
			if (uiObject == null)
			{
				return false;
			}

			int id = uiObject.GetInstanceID();
			uiObjects[id] = uiObject;

			return true;
		}
		/// <summary>
		/// Returns false when the object's instance ID is not present.
		/// </summary>
		public bool Remove(uGUI.uGUIObject uiObject)
		{
			return uiObjects.Remove(uiObject.GetInstanceID());
		}

		public void Clear()
		{
			uiObjects.Clear();
		}

		public uGUI.uGUIObject GetObject(Predicate<uGUI.uGUIObject> match)
		{
			if (match == null)
			{
				return null;
			}

			var enumerator = valueCollection.Enumerate().GetEnumerator();
			while (enumerator.MoveNext())
			{
				var uiObject = enumerator.Current;
				if (match(uiObject))
				{
					return uiObject;
				}
			}

			return null;
		}
		/// <summary>
		/// Compares ordinally and case-sensitively against the object's name; a null or empty name
		/// throws rather than returning null.
		/// </summary>
		public uGUI.uGUIObject GetObject(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("Name is an empty string!", "name");
			}

			var enumerator = valueCollection.Enumerate().GetEnumerator();
			while (enumerator.MoveNext())
			{
				var uiObject = enumerator.Current;
				if (string.Equals(name, uiObject.name))
				{
					return uiObject;
				}
			}

			return null;
		}
		/// <summary>
		/// A null type matches nothing, so the result is null.
		/// </summary>
		public uGUI.uGUIObject GetObject(Type type)
		{
			var enumerator = valueCollection.Enumerate().GetEnumerator();
			while (enumerator.MoveNext())
			{
				var uiObject = enumerator.Current;
				// Matches when the object's own type is type or derives from it.
				if (type != null && type.IsAssignableFrom(uiObject.GetType()))
				{
					return uiObject;
				}
			}

			return null;
		}
		/// <summary>
		/// Returns the first value castable to T, which may be a subclass of T; Get&lt;T&gt; runs
		/// this on the shared registry.
		/// </summary>
		public T GetObject<T>() where T : uGUI.uGUIObject
		{
			var enumerator = valueCollection.Enumerate().GetEnumerator();
			while (enumerator.MoveNext())
			{
				var uiObject = enumerator.Current;
				var result = uiObject as T;
				if (result != null)
				{
					return result;
				}
			}

			return null;
		}
		public T GetObject<T>(string name) where T : uGUI.uGUIObject
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("Name is an empty string!", "name");
			}

			var enumerator = valueCollection.Enumerate().GetEnumerator();
			while (enumerator.MoveNext())
			{
				var uiObject = enumerator.Current;
				var result = uiObject as T;
				if (result == null)
				{
					continue;
				}

				if (string.Equals(name, uiObject.name))
				{
					return result;
				}
			}

			return null;
		}

		public IEnumerable<uGUI.uGUIObject> GetObjects()
		{
			return valueCollection;
		}
		public List<uGUI.uGUIObject> GetObjects(Predicate<uGUI.uGUIObject> match)
		{
			List<uGUI.uGUIObject> uiObjects = new List<uGUI.uGUIObject>();
			GetObjects(match, uiObjects);

			return uiObjects;
		}
		public void GetObjects(Predicate<uGUI.uGUIObject> match, IList<uGUI.uGUIObject> results)
		{
			if (match == null)
			{
				throw new ArgumentNullException("match");
			}
			if (results == null)
			{
				throw new ArgumentNullException("results");
			}

			var enumerator = valueCollection.Enumerate().GetEnumerator();
			while (enumerator.MoveNext())
			{
				var uiObject = enumerator.Current;
				if (match(uiObject))
				{
					results.Add(uiObject);
				}
			}
		}
		/// <summary>
		/// A null type gives null rather than an empty list.
		/// </summary>
		public List<uGUI.uGUIObject> GetObjects(Type type)
		{
			if (type == null)
			{
				return null;
			}

			List<uGUI.uGUIObject> objects = new List<uGUI.uGUIObject>();
			GetObjects(type, objects);

			return objects;
		}
		public void GetObjects(Type type, IList<uGUI.uGUIObject> objects)
		{
			if (type == null)
			{
				return;
			}

			var enumerator = valueCollection.Enumerate().GetEnumerator();
			while (enumerator.MoveNext())
			{
				var uiObject = enumerator.Current;
				if (type.IsAssignableFrom(uiObject.GetType()))
				{
					objects.Add(uiObject);
				}
			}
		}
		/// <summary>
		/// An empty type list gives null rather than an empty list.
		/// </summary>
		public List<uGUI.uGUIObject> GetObjects(IList<Type> types)
		{
			if (types.IsEmpty())
			{
				return null;
			}

			List<uGUI.uGUIObject> objects = new List<uGUI.uGUIObject>(types.Count);
			GetObjects(types, objects);

			return objects;
		}
		/// <summary>
		/// Scans every object once per type, so an object matching two listed types is added twice;
		/// null types are skipped.
		/// </summary>
		public void GetObjects(IList<Type> types, IList<uGUI.uGUIObject> objects)
		{
			var typeEnumerator = types.Enumerate().GetEnumerator();
			while (typeEnumerator.MoveNext())
			{
				var type = typeEnumerator.Current;

				var objectEnumerator = valueCollection.Enumerate().GetEnumerator();
				while (objectEnumerator.MoveNext())
				{
					var uiObject = objectEnumerator.Current;
					if (type != null && type.IsAssignableFrom(uiObject.GetType()))
					{
						objects.Add(uiObject);
					}
				}
			}
		}

		/// <summary>
		/// A null predicate counts every entry instead of throwing, unlike Exists and GetObjects.
		/// </summary>
		public int Count(Predicate<uGUI.uGUIObject> match)
		{
			if (match == null)
			{
				return uiObjects.Count;
			}

			int count = 0;

			var enumerator = valueCollection.Enumerate().GetEnumerator();
			while (enumerator.MoveNext())
			{
				var uiObject = enumerator.Current;
				if (match(uiObject))
				{
					count++;
				}
			}

			return count;
		}
		/// <summary>
		/// Scans the values for an equal object instead of looking up its instance ID.
		/// </summary>
		public bool Exists(uGUI.uGUIObject uiObject)
		{
			return uiObjects.ContainsValue(uiObject);
		}
		public bool Exists(Predicate<uGUI.uGUIObject> match)
		{
			if (match == null)
			{
				throw new ArgumentNullException("match");
			}

			var enumerator = valueCollection.Enumerate().GetEnumerator();
			while (enumerator.MoveNext())
			{
				var uiObject = enumerator.Current;
				if (match(uiObject))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The first loop only collects and the second renders, so Render calls that change the
		/// registry happen after the dictionary enumeration has finished.
		/// </summary>
		public void FullyRenderElements()
		{
			DynamicArray<Component> components = new DynamicArray<Component>();
			HashSet<int> uniques = new HashSet<int>(Int32Comparer.Default);
			List<Component> buffer = new List<Component>();

			var enumerator = uiObjects.GetEnumerator();
			while (enumerator.MoveNext())
			{
				var uiObject = enumerator.Current.Value;
				if (uiObject == null)
				{
					continue;
				}
				// Only windows are searched, with inactive children included; other registered
				// objects contribute nothing unless they sit under a window.
				if (!(uiObject is IUIWindow))
				{
					continue;
				}

				buffer.Clear();
				uiObject.GetComponentsInChildren(true, buffer);

				for (int i = 0, count = buffer.Count; i < count; i++)
				{
					var component = buffer[i];
					// Nested windows return overlapping children; the ID set keeps each component
					// collected once across all windows.
					if (!uniques.Add(component.GetInstanceID()))
					{
						continue;
					}

					bool add = false;
					add |= (component is IStaticRenderer);
					add |= (component is IRenderer);

					if (!add)
					{
						continue;
					}

					components.Add(component);
				}
			}

			for (int i = 0; i < components.size; i++)
			{
				var component = components.array[i];
				if (!ViewUtility.IsInitialized(component))
				{
					continue;
				}

				// Static rendering runs for every initialized component even when inactive, while
				// Render below also needs it active; a component implementing both gets both
				// calls, static first.
				var static_renderer = component as IStaticRenderer;
				if (static_renderer != null)
				{
					static_renderer.RenderStatic();
				}

				var renderer = component as IRenderer;
				if (renderer != null)
				{
					if (!ViewUtility.IsActive(component))
					{
						continue;
					}

					renderer.Render();
				}
			}
		}
	}
}
