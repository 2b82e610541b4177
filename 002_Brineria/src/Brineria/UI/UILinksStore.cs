/*
 * Keeps one root object and a map from names to its descendants, and builds components, views and
 * nested stores from them on demand. The indexer hides missing and destroyed objects. A missing
 * link makes RequireContainer and the name-array overloads throw a KeyNotFoundException that names
 * it. Results built once sit in a string-keyed cache and are rebuilt when a cached Unity object
 * has been destroyed. Assigning Links, as UILinks.InitLinks does before Initialize, empties that
 * cache, and Clear empties it for reuse from the pool.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria.Game.UI;
using Brineria.MVCS;
using UnityEngine;

namespace Brineria.UI
{
	/// <summary>
	/// Named links to the child objects of one root, with lazily required components, views and
	/// nested stores cached by name.
	/// </summary>
	public class UILinksStore : IUILinks, IView, IUnityView
	{
		/// <summary>
		/// Shared pool of stores. The static constructor sets its global return hook to Clear,
		/// which drops the object, the links and the dispatcher but keeps the emptied cache
		/// dictionary.
		/// </summary>
		public static readonly NativeObjectPool<UILinksStore> Lazy = new NativeObjectPool<UILinksStore>();

		static UILinksStore()
		{
			Factory.Initialize(() => new UILinksStore());
			NativeObjectPool<UILinksStore>.onReturnGlobal = x => x.Clear();
		}

		protected GameObject gameObject;
		protected IDictionary<string, GameObject> links;
		/// <summary>
		/// RequireLinks and RequireCacheByObject key this by link name, and RequireComponent by
		/// default by the type's full name. SetCacheObject writes into the same keys, so reusing
		/// one key for another type makes the cast in RequireCacheObject throw
		/// InvalidCastException.
		/// </summary>
		protected Dictionary<string, object> cache;
		protected IEventDispatcher dispatcher;

		public GameObject GameObject
		{
			get { return gameObject; }
			set { gameObject = value; }
		}

		public IDictionary<string, GameObject> Links
		{
			get { return links; }
			set
			{
				links = value;
				// Cached results were built from the old links, so after InitLinks on a new root,
				// RequireComponent looks on that root again.
				if (cache != null)
				{
					cache.Clear();
				}
			}
		}

		public IEventDispatcher Dispatcher
		{
			get { return dispatcher ?? (dispatcher = new EventDispatcher()); }
		}

		public GameObject this[string name]
		{
			get
			{
				GameObject result;
				// The test on result uses Unity's object truth, so a linked object that has since
				// been destroyed reads as null, just like a missing name.
				if (links != null && links.TryGetValue(name, out result) && result)
				{
					return result;
				}

				return null;
			}
		}

		/// <summary>
		/// UILinks.InitLinks calls this after Links is set, so an override may read the links.
		/// </summary>
		public virtual void Initialize()
		{
			if (dispatcher == null)
			{
				dispatcher = new EventDispatcher();
			}
		}

		public void InitLinks()
		{
			InitLinks(gameObject);
		}

		public void InitLinks(GameObject root)
		{
			UILinks.InitLinks(this, root);
		}

		public void SetVisible(bool value)
		{
			if (gameObject)
			{
				gameObject.SetActive(value);
			}
		}

		public void Clear()
		{
			gameObject = null;
			links = null;
			dispatcher = null;
			if (cache != null)
			{
				cache.Clear();
			}
		}

		#region Links

		public GameObject RequireContainer(string name)
		{
			var result = this[name];
			if (result == null)
			{
				throw MissingLink(name);
			}

			return result;
		}

		public T GetComponentByObject<T>(string name) where T : class
		{
			var target = this[name];
			return target ? target.GetComponent(typeof(T)) as T : null;
		}

		public T GetComponent<T>(params string[] names) where T : class
		{
			return GetComponentByObject<T>(names);
		}

		public T GetComponentByObject<T>(string[] names) where T : class
		{
			for (int i = 0; i < names.Length; i++)
			{
				var result = GetComponentByObject<T>(names[i]);
				if (result != null)
				{
					return result;
				}
			}

			return null;
		}

		/// <summary>
		/// Links the component's object under the name, or drops the link for null.
		/// </summary>
		public void SetComponentByObject(string name, Component component)
		{
			if (links == null)
			{
				links = new Dictionary<string, GameObject>();
			}

			if (component)
			{
				links[name] = component.gameObject;
			}
			else
			{
				links.Remove(name);
			}
		}

		/// <summary>
		/// Null when nothing is linked under the name; a linked object gets the component if it lacks it.
		/// </summary>
		public T RequireComponentByObject<T>(string name, Action<T> initialize = null) where T : Component
		{
			var target = this[name];
			if (target == null)
			{
				return null;
			}

			var result = target.GetComponent<T>();
			if (result == null)
			{
				result = target.AddComponent<T>();
				if (initialize != null)
				{
					initialize(result);
				}
			}

			return result;
		}

		/// <summary>
		/// Uses the first of the names that is linked.
		/// </summary>
		public T RequireComponentByObject<T>(string[] names, Action<T> initialize = null) where T : Component
		{
			for (int i = 0; i < names.Length; i++)
			{
				if (this[names[i]] != null)
				{
					return RequireComponentByObject(names[i], initialize);
				}
			}

			throw MissingLink(string.Join("|", names));
		}

		public T RequireComponent<T>(string key = null, string name = null, Action<T> initialize = null) where T : Component
		{
			// Without a key, every call for the same T shares the entry named by
			// typeof(T).FullName. A second call with another name therefore returns the component
			// cached by the first. The initialize callback runs only when the component had to be
			// added.
			return RequireCacheObject(key ?? typeof(T).FullName, store =>
			{
				var target = name == null ? store.RequireRoot() : store.RequireContainer(name);
				var result = target.GetComponent<T>();
				if (result == null)
				{
					result = target.AddComponent<T>();
					if (initialize != null)
					{
						initialize(result);
					}
				}

				return result;
			});
		}

		public T RequireView<T>(string name, Action<T> initialize = null) where T : View
		{
			var view = RequireComponentByObject(name, initialize);
			if (view != null)
			{
				// Initialize runs on every call that yields a view, whether the view was found or
				// newly added, after the initialize callback.
				view.Initialize();
			}
			return view;
		}

		public T RequireLinks<T>(string name, Action<T> initialize = null) where T : UILinksStore, new()
		{
			return RequireCacheObject(name, store =>
			{
				// The nested store collects its own links from the named child. It is not a Unity
				// object, so it is never seen as destroyed and stays cached until Links is
				// reassigned or the store is cleared.
				var result = new T();
				UILinks.InitLinks(result, store.RequireContainer(name));
				if (initialize != null)
				{
					initialize(result);
				}

				return result;
			});
		}

		public T RequireCacheObject<T>(string key, Func<UILinksStore, T> create)
		{
			if (cache == null)
			{
				cache = new Dictionary<string, object>();
			}

			object result;
			// A cached null counts as live and is returned without calling create again; a
			// destroyed Unity object is rebuilt and overwritten.
			if (cache.TryGetValue(key, out result) && !IsDestroyed(result))
			{
				return (T)result;
			}

			var created = create(this);
			cache[key] = created;
			return created;
		}

		/// <summary>
		/// Caches the value under the key; true when it differs from the value cached before.
		/// </summary>
		public bool SetCacheObject(string key, object value)
		{
			if (cache == null)
			{
				cache = new Dictionary<string, object>();
			}

			object previous;
			// The static Equals handles null and compares boxed values by value. Caching 3 and
			// then setting 3 returns false, while a first set of null stores it and returns true.
			if (cache.TryGetValue(key, out previous) && Equals(previous, value))
			{
				return false;
			}

			cache[key] = value;
			return true;
		}

		public T RequireCacheByObject<T>(string name, Func<GameObject, T> create = null) where T : class
		{
			return RequireCacheObject(name, store =>
			{
				var target = store.RequireContainer(name);
				// The non-generic GetComponent lets T be an interface. The throw happens inside
				// create, so a failed lookup leaves nothing cached.
				var result = create != null ? create(target) : target.GetComponent(typeof(T)) as T;
				if (result == null)
				{
					throw new InvalidOperationException("Link '" + name + "' of " + GetType().Name + " has no " + typeof(T).Name);
				}

				return result;
			});
		}

		public T RequireCacheByObject<T>(string[] names, Func<GameObject, T> create = null) where T : class
		{
			for (int i = 0; i < names.Length; i++)
			{
				if (this[names[i]] != null)
				{
					return RequireCacheByObject(names[i], create);
				}
			}

			throw MissingLink(string.Join("|", names));
		}

		#endregion

		protected GameObject RequireRoot()
		{
			if (!gameObject)
			{
				throw new InvalidOperationException(GetType().Name + " is not linked to an object");
			}

			return gameObject;
		}

		protected Exception MissingLink(string name)
		{
			return new KeyNotFoundException("Missing link '" + name + "' in " + GetType().Name + (gameObject ? " of " + gameObject.name : string.Empty));
		}

		private static bool IsDestroyed(object value)
		{
			// Unity objects compare false once destroyed even though the reference is still set;
			// any other value, null included, never counts as destroyed.
			var unityObject = value as UnityEngine.Object;
			return !ReferenceEquals(unityObject, null) && !unityObject;
		}
	}
}
