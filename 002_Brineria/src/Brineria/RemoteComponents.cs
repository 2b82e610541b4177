using UnityEngine;
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using System.Collections.Generic;

namespace Brineria
{
	public static class RemoteComponents
	{
		static bool initialized;

		/// <summary>
		/// Keyed by GameObject instance ID; each list holds every remote component attached to that
		/// object.
		/// </summary>
		static Dictionary<int, DynamicArray<object>> dictionary;

		#region Finder
		/// <summary>
		/// Finds an object of a specific type.
		/// </summary>
		public static void FindObjectsOfType(Type type, DynamicArray<object> results)
		{
			// Before the first AddComponent the dictionary is null, so every lookup exits early.
			if (!initialized) return;

			foreach(var arrays in dictionary)
			{
				var array = arrays.Value;
				if (array == null || array.size < 1) continue;

				for(int i = 0; i < array.size; ++i)
				{
					var target = array.array[i] as IRemoteComponent;
					if (target == null || !target.Active) continue;
					// Filters by type and skips components that are inactive; those are still in
					// the dictionary until swept.
					if (type.IsInstanceOfType(target)) results.Add(target);
				}
			}
		}

		public static void FindObjectsOfType<T>(DynamicArray<T> results)
			where T : class, IRemoteComponent
		{
			if (!initialized) return;

			foreach(var arrays in dictionary)
			{
				var array = arrays.Value;
				if (array == null || array.size < 1) continue;
				
				for(int i = 0; i < array.size; ++i)
				{
					var target = array.array[i] as T;
					if (target == null || !target.Active) continue;
					results.Add(target);
				}
			}
		}

		public static T[] FindObjectsOfType<T>()
			where T : class, IRemoteComponent
		{
			if (!initialized) 
				return Arrays<T>.Empty;
			
			// Borrows a pooled buffer and returns it only after copying, so the returned array
			// belongs to the caller.
			var results = DynamicArray<T>.Lazy.Get();
			FindObjectsOfType<T>(results);
			
			var array = results.ToArray();
			DynamicArray<T>.Lazy.Return(results);
			
			return array;
		}

		/// <summary>
		/// Gets the remote component by searching GameObject's ID through dictionary.
		/// </summary>
		public static IRemoteComponent GetComponent(int objectID, Type type)
		{
			if (!initialized) return null;

			DynamicArray<object> components;
			if (!dictionary.TryGetValue(objectID, out components)) return null;
			// Returns the first match in order of addition when several components of the type
			// share an object.
			for (int i = 0, max = components.size; i < max; ++i)
			{
				var item = components.array[i];
				if (type.IsInstanceOfType(item))
					return item as IRemoteComponent;
			}
			return null;
		}

		public static DynamicArray<object> GetComponents(int objectID)
		{
			if (!initialized) return null;

			DynamicArray<object> components;
			dictionary.TryGetValue(objectID, out components);
			// May return null, and the returned list is the live one in the dictionary, not a
			// copy.
			return components;
		}
		
		/// <summary>
		/// Gets the remote component by searching GameObject's ID through dictionary.
		/// </summary>
		public static void GetComponents(int objectID, Type type, DynamicArray<object> results)
		{
			if (!initialized) return;
			DynamicArray<object> components;
			if (!dictionary.TryGetValue(objectID, out components)) return;
			for ( int i = 0; i < components.size; ++i )
			{
				var item = components.array[i];
				if (type.IsInstanceOfType(item))
					results.Add(item);
			}
		}

		/// <summary>
		/// Gets the remote component by searching GameObject's ID through dictionary.
		/// </summary>
		public static T GetComponent<T>(int objectID) where T : class
		{
			if (!initialized) return null;
			
			DynamicArray<object> components;
			if (!dictionary.TryGetValue(objectID, out components)) return null;
			for (int i = 0, max = components.size; i < max; ++i)
			{
				var item = components.array[i] as T;
				if (item != null) 
					return item;
			}
			return null;
		}
		#endregion

		#region Sweeper
		/// <summary>
		/// Cleans up disposable components with no valid references left. That's when RuntimeObject's (in this case, there are no other place to remove it).
		/// UnDispose() method has been called, but not the Dispose method.
		/// 
		/// Number 2. There is a chance it can miss if RuntimeObject has called Dispose(), but it's not disposing from objectState.isDestroyed = true;
		/// </summary>
		public static void RemoveLeaks()
		{
			if (!initialized) return;

			var deactivatedEntries = DynamicArray<int>.Lazy.Get();

			var entries = dictionary.GetEnumerator();
			while (entries.MoveNext())
			{
				var entry = entries.Current;

				var components = entry.Value;
				// Walks backwards while nulling out dead items, then compacts once with
				// RemoveNulls.
				for (int i = components.size - 1; i >= 0; --i)
				{
					var item = components.array[i] as IRemoteComponent;
					if (item == null) continue;
					if (item.IsAlive) continue;

					// Dispose runs on components whose GameObject is gone but which were never
					// disposed by hand.
					item.Dispose();
					components.array[i] = null;
				}
				
				components.RemoveNulls();
				// Keys are collected and removed after the loop, since removing during enumeration
				// would invalidate the enumerator.
				if (components.size <= 0)
				{
					deactivatedEntries.Add(entry.Key);
				}
			}

			for (int i = 0; i < deactivatedEntries.size; ++i)
				dictionary.Remove(deactivatedEntries.array[i]);

			DynamicArray<int>.Lazy.Return(deactivatedEntries);
		}
		#endregion
		
		private static void Initialize()
		{
			if (initialized) return;
			// Created only when the first component is added; this also hooks leak sweeps and quit
			// cleanup into Runtime.Main.
			dictionary = new Dictionary<int, DynamicArray<object>>(Int32Comparer.Default);

			Runtime.Main.OnRemoveLeaks += RemoveLeaks;
			Runtime.Main.OnQuit += OnQuit;
			
			initialized = true;
		}

		private static void AddComponent(int objectID, IRemoteComponent component)
		{
			// The first add triggers initialization, so all finder methods return empty until
			// then.
			if (!initialized) Initialize();

			// Init game object list
			DynamicArray<object> components;
			if (!dictionary.TryGetValue(objectID, out components))
			{
				components = new DynamicArray<object>();
				dictionary[objectID] = components;
			}

			// Add component
			components.Add(component);
		}

		static void OnQuit()
		{
			if (dictionary != null)
			{
				// Only clears the entries; initialized stays true and the Runtime handlers stay
				// attached.
				dictionary.Clear();
			}
		}

		#region Unity Extensions
		/// <summary>
		/// Gets the remote component by GameObject.
		/// </summary>
		public static IRemoteComponent GetRemoteComponent(this UnityEngine.GameObject gameObject, System.Type type)
		{
			return gameObject != null ? GetComponent(gameObject.GetInstanceID(), type) : null;
		}
		
		/// <summary>
		/// Gets the remote component by GameObject.
		/// </summary>
		public static T GetRemoteComponent<T>(this UnityEngine.GameObject gameObject) where T : class
		{
			return gameObject != null ? GetComponent<T>(gameObject.GetInstanceID()) : null;
		}


		/// <summary>
		/// Gets the remote component by GameObject.
		/// </summary>
		public static T GetRemoteComponentInParent<T>(this UnityEngine.GameObject gameObject) where T : class
		{
			if (!initialized) return null;
			if (gameObject == null) return null;
			// Checks the object itself first, then walks up the parents and returns the nearest
			// match.
			for (var t = gameObject.transform; t != null; t = t.parent)
			{
				T item = GetComponent<T>(t.gameObject.GetInstanceID());
				if (item != null) return item;
			}
			return null;
		}

		public static void GetRemoteComponentsInChildren(this UnityEngine.GameObject gameObject, Type type, bool inactive, DynamicArray<object> results)
		{
			if (gameObject == null) return;
			if (results == null) throw new ArgumentNullException("results");

			var iterator = new TransformLevelByLevel(gameObject.transform);
			while(iterator.MoveNext())
			{
				var currentTransform = iterator.Current;
				if (currentTransform == null) continue;

				gameObject = currentTransform.gameObject;
				// With inactive false, a GameObject that is not activeSelf and its whole subtree
				// are skipped.
				if (inactive || gameObject.activeSelf)
				{
					GetComponents(gameObject.GetInstanceID(), type, results);
				}
				else
				{
					iterator.Leave(); // Skip this hierarchy
				}
			}
		}

		/// <summary>
		/// Creates a new instance of a system and binds it to current instance of Runtime.
		/// </summary>
		public static T CreateRemoteComponent<T>(this UnityEngine.GameObject gameObject) where T : RemoteComponent
		{
			if (gameObject == null) return null;

			// Unlike AddRemoteComponent this does not call Runtime.Submit again.
			T instance = Factory.Create<T>(true);
			instance.SetGameObject(gameObject);
			AddComponent(gameObject.GetInstanceID(), instance);
			return instance;
		}

		/// <summary>
		/// Creates a new instance of a system and binds it to current instance of Runtime.
		/// </summary>
		public static T AddRemoteComponent<T>(this UnityEngine.GameObject gameObject) where T : RemoteComponent
		{
			if(gameObject == null) return null;

			T instance = Factory.Create<T>(true);
			instance.SetGameObject(gameObject);
			AddComponent(gameObject.GetInstanceID(), instance);
			// Submits again after Factory.Create; whether a repeat Submit matters is up to
			// Runtime.
			Runtime.Submit(instance);
			return instance;
		}
		
		/// <summary>
		/// Creates a new instance of a system and binds it to current instance of Runtime.
		/// </summary>
		public static T AddRemoteComponent<T>(this UnityEngine.GameObject gameObject, Func<UnityEngine.GameObject, T> factory) where T : IRemoteComponent
		{
			// No null check: a factory that returns null or a component with no GameObject throws
			// here.
			T instance = factory(gameObject);
			AddComponent(instance.GameObject.GetInstanceID(), instance);
			Runtime.Submit(instance);
			return instance;
		}

		public static T RequireRemoteComponent<T>(this UnityEngine.GameObject gameObject) where T : RemoteComponent
		{
			if (gameObject != null)
			{
				// Reuses the first component of type T already on the object; only if there is
				// none is a new one added.
				var result = GetComponent<T>(gameObject.GetInstanceID());

				if (result == null)
					result = AddRemoteComponent<T>(gameObject);

				return result;
			}

			return null;
		}

		#endregion
	}
}
