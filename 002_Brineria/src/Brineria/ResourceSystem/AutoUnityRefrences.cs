/*
 * Binds one resource to each pair of Unity object and property name, and calls that pair's
 * callback with the object and the resource whenever the resource reports a change. Each Next
 * overload builds a Key from the pair. An empty uri or a null resource removes the binding; any
 * other value makes RequireRef find or create a pooled UnityRef, which drops its old resource
 * subscription and subscribes to the new one. Bindings live in a slot array found through a
 * dictionary, and emptied slots are reused through a free list. UnityRef objects come from a
 * static pool and go back to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.ResourceSystem
{
	public class AutoUnityRefrences
	{

		public static readonly AutoUnityRefrences Default = new AutoUnityRefrences();

		/// <summary>
		/// Slots in objects that RemoveByIndex emptied; RequireIndex pops from here before growing
		/// objects.
		/// </summary>
		protected readonly DynamicArray<int> free = new DynamicArray<int>();
		/// <summary>
		/// Maps each bound key to its slot in objects, using the precomputed-hash comparer.
		/// </summary>
		protected readonly Dictionary<Key, int> indexes = new Dictionary<Key, int>(Key.Equality);
		protected readonly DynamicArray<UnityRef> objects = new DynamicArray<UnityRef>();

		/// <summary>
		/// Returns true when the binding changed: it was removed, or a different resource object
		/// was set. It returns false for an unbound key with an empty uri, or when the current
		/// resource already has this uri. The action is stored only when the binding is created, so
		/// later calls for the same key keep the first action.
		/// </summary>
		public bool Next(UnityEngine.Object instance, string property, AssetUri uri, Type systemType, Action<UnityEngine.Object, IResourceInfo> action)
		{
			var key = new Key(instance, property);
			if (uri.IsEmpty)
				return RemoveByKey(key);

			var unityRef = RequireRef(key, instance, action);
			// Skips RequireAsset and the resubscribe when the bound resource already carries this
			// uri.
			if (unityRef.HasEqual(uri))
				return false;

			var ga = GameResources.RequireAsset(new ResourceOptions(uri, systemType));
			return unityRef.Next(ga);
		}

		/// <summary>
		/// Yields an already resolved future whenever nothing is left to wait for. Otherwise it
		/// yields the UnityRef's future, which settles once the new resource's status is known.
		/// </summary>
		public IFuture NextPromise(UnityEngine.Object instance, string property, AssetUri uri, Type systemType, Action<UnityEngine.Object, IResourceInfo> action)
		{
			var key = new Key(instance, property);
			if (uri.IsEmpty)
			{
				RemoveByKey(key);
				return Promise.Resolve();
			}

			var unityRef = RequireRef(key, instance, action);
			if (unityRef.HasEqual(uri))
				return Promise.Resolve();

			var ga = GameResources.RequireAsset(new ResourceOptions(uri, systemType));
			// False here means RequireAsset returned the same resource object that is already
			// bound.
			if(!unityRef.Next(ga))
				return Promise.Resolve();

			return unityRef.Then();
		}

		public bool Next(UnityEngine.Object instance, string property, ResourceOptions options, Action<UnityEngine.Object, IResourceInfo> action)
		{
			var key = new Key(instance, property);
			if (options.uri.IsEmpty)
				return RemoveByKey(key);

			var unityRef = RequireRef(key, instance, action);
			if (unityRef.HasEqual(options.uri))
				return false;

			var ga = GameResources.RequireAsset(options);
			return unityRef.Next(ga);
		}

		/// <summary>
		/// Unlike the uri overloads, this one does no uri check; UnityRef.Next compares resource
		/// objects by reference.
		/// </summary>
		public bool Next(UnityEngine.Object instance, string property, IResourceInfo resource, Action<UnityEngine.Object, IResourceInfo> action)
		{
			var key = new Key(instance, property);
			if (resource == null)
				return RemoveByKey(key);

			var unityRef = RequireRef(key, instance, action);
			return unityRef.Next(resource);
		}

		/// <summary>
		/// An existing binding keeps its original action and instance. A new one is taken from the
		/// pool, filled in and given a slot.
		/// </summary>
		protected UnityRef RequireRef(Key key, UnityEngine.Object instance, Action<UnityEngine.Object, IResourceInfo> action)
		{
			int index;
			UnityRef unityRef;
			if (indexes.TryGetValue(key, out index))
			{
				unityRef = objects.array[index];
			}
			else
			{
				unityRef = UnityRef.Get();
				unityRef.key = key;
				unityRef.action = action;
				unityRef.instance = instance;

				index = RequireIndex();
				indexes[key] = index;
				objects.array[index] = unityRef;
			}
			return unityRef;
		}

		protected bool RemoveByKey(Key key)
		{
			int index;
			if (!indexes.TryGetValue(key, out index))
				return false;
			RemoveByIndex(index);
			indexes.Remove(key);
			return true;
		}

		/// <summary>
		/// Next(null) unsubscribes, drops any pending promise and calls the action with a null
		/// resource while the instance is still set. Return then disposes the ref and nulls the
		/// slot through the ref parameter.
		/// </summary>
		protected void RemoveByIndex(int index)
		{
			var unityRef = objects.array[index];
			if (unityRef == null)
				return;
			unityRef.Next(null);
			free.Add(index);
			UnityRef.Return(ref objects.array[index]);
		}

		/// <summary>
		/// Example: with free empty and objects.size 3, a null is appended (size 4) and slot 3 is
		/// returned.
		/// </summary>
		protected int RequireIndex()
		{
			if (free.size > 0)
				return free.Pop();
			objects.Add(null);
			return objects.size - 1;
		}

		/// <summary>
		/// key is a combined hash: the instance id XORed with the property's hash. A null property
		/// leaves it as the id, and a null or destroyed instance gives id 0.
		/// </summary>
		public struct Key
		{
			public readonly int key;
			public readonly int instnaceID;
			public readonly string property;

			public Key(int instnaceID, string property)
			{
				this.property = property;
				this.instnaceID = key = instnaceID;
				if (property != null)
					key ^= property.GetHashCode();
			}

			public Key(UnityEngine.Object instance, string property)
			{
				this.property = property;
				instnaceID = key = instance ? instance.GetInstanceID() : 0;
				if (property != null)
					key ^= property.GetHashCode();
			}


			public static readonly KeyEquality Equality = new KeyEquality();

			public override string ToString()
			{
				return instnaceID + "." + property;
			}
		}

		/// <summary>
		/// Compares the precomputed hash first as a quick reject, then the id and the property
		/// string. GetHashCode returns that stored hash.
		/// </summary>
		public class KeyEquality : IEqualityComparer<Key>
		{
			public bool Equals(Key x, Key y)
			{
				return x.key == y.key &&
					x.instnaceID == y.instnaceID &&
					x.property == y.property;
			}

			public int GetHashCode(Key x)
			{
				return x.key;
			}
		}

		/// <summary>
		/// One pooled binding: it holds the resource, listens for its notifications and forwards
		/// them to the action, and offers a future for the resource's outcome.
		/// </summary>
		public class UnityRef : IDisposable, IReference<IResourceInfo>, Brineria.UI.IEditorLayoutGUI, IThenable, IThenable<IResourceInfo>
		{
			/// <summary>
			/// Stack of returned UnityRef objects that Get reuses.
			/// </summary>
			private static readonly DynamicArray<object> cache = new DynamicArray<object>();

			public Key key;
			public UnityEngine.Object instance;
			public IResourceInfo resource;
			public Action<UnityEngine.Object, IResourceInfo> action;

			protected Future<IResourceInfo> promise;

			public static UnityRef Get()
			{
				if (cache.size < 1)
					return new UnityRef();
				// The popped slot is nulled so the pool no longer holds the handed-out object.
				var result = cache.array[--cache.size];
				cache.array[cache.size] = null;
				return result as UnityRef;
			}

			/// <summary>
			/// Grows the backing array to a power of two when it is full, then pushes, disposes and
			/// nulls the caller's reference.
			/// </summary>
			public static void Return(ref UnityRef instance)
			{
				if (cache.array.Length <= cache.size)
					ArrayTools.GrowPow2(ref cache.array, cache.size, cache.size + 1);
				cache.array[cache.size++] = instance;
				instance.Dispose();
				instance = null;
			}

			IFuture IThenable.Then()
			{
				return Then();
			}

			public bool HasEqual(AssetUri uri)
			{
				// With no resource bound, only an empty uri counts as equal.
				if (resource == null)
					return uri.IsEmpty;

				if (!resource.Uri.Equals(uri))
					return false;

				return true;
			}

			/// <summary>
			/// Setting the same object returns false. Otherwise a pending promise is rejected so
			/// that waiters on the old resource are released. A new resource is subscribed to and
			/// reaches the action later through Notify, while null runs Resolve at once.
			/// </summary>
			public bool Next(IResourceInfo value)
			{
				if (resource == value)
					return false;
				if (resource != null)
					resource.Unsubscribe(this);
				if (Promise.IsPending(promise))
					promise.Reject("resource changed!");
				promise = null;
				resource = value;
				if (resource == null)
				{
					Resolve();
				}
				else
				{
					resource.Subscribe(this);
				}
				return true;
			}

			public void Notify(IResourceInfo source)
			{
				// Notifications are ignored once the instance is null or destroyed.
				if (instance)
					Resolve();
			}

			/// <summary>
			/// The promise is cached, so repeated calls share one future until Next replaces the
			/// resource.
			/// </summary>
			public IFuture<IResourceInfo> Then()
			{
				if (promise != null)
					return promise;

				if (resource == null)
				{
					promise = Promise.Reject<IResourceInfo>(ResourceError.ERR_FILE_NOT_EXIST);
					return promise;
				}

				// Any other status, such as still loading, creates a pending promise here, which
				// Resolve settles later.
				switch (resource.Status)
				{
					case ResourceStatus.Success:
						promise = Promise.Resolve(resource);
						break;
					case ResourceStatus.Error:
					case ResourceStatus.Dispose:
						promise = Promise.Reject<IResourceInfo>(resource.Error);
						break;
					default:
						promise = new Future<IResourceInfo>();
						break;
				}

				return promise;
			}

			public void Dispose()
			{
				if (resource != null)
					resource.Unsubscribe(this);
				action = null;
				resource = null;
				instance = null;
				key = default(Key);
			}

			/// <summary>
			/// The action runs before the promise settles. Here a status other than Success, Error
			/// or Dispose rejects the promise, whereas Then leaves it pending.
			/// </summary>
			protected void Resolve()
			{
				if (instance)
					action(instance, resource);
				if (promise == null)
					return;

				if (!Promise.IsPending(promise))
					return;

				if (resource == null)
				{
					promise.Reject(ResourceError.ERR_FILE_NOT_EXIST);
					return;
				}

				switch (resource.Status)
				{
					case ResourceStatus.Success:
						promise.Resolve(resource);
						break;
					case ResourceStatus.Error:
					case ResourceStatus.Dispose:
						promise.Reject(resource.Error);
						break;
					default:
						promise.Reject("Unknown promise state: " + resource.Status);
						break;
				}
			}
		}
	}
}
