/*
 * Relays pool acquire, return and destroy events to the other IPoolObject components under this
 * prefab root, and ties its GameObject to the pool. The pool is stored through IHavePool. Release
 * hands the object back through it, and destruction from either side reaches the other.
 */
using System;

using UnityEngine;

using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game {
	/// <summary>
	/// <para> An useful component that handles pooling notifications on <see cref="IPoolObject"/> elements inside the prefab. </para>
	/// </summary>
	[DisallowMultipleComponent]
	public sealed class PoolComponent: MonoBehaviour, IHavePool, IPoolObject {
		enum Notification {
			Acquire,
			Return,
			Destroy
		}

		static void Notify(Component component, Notification notification) {
			var elements = ListPool<object>.Lazy.Get();
			BRARIMEX.Utility.UnityTools.GetComponentsInChildren(component, typeof(IPoolObject), true, elements);
			for (int i = 0, j = elements.Count; i < j; i++) {
				var obj = elements[i] as IPoolObject;
				if (obj == null) {
					continue;
				}
				// Skips itself, since it also implements IPoolObject and would otherwise recurse.
				if ((obj as Component) == component) {
					continue;
				}
				switch (notification) {
					case Notification.Acquire: obj.OnAcquire(); break;
					case Notification.Return:  obj.OnReturn(); break;
					case Notification.Destroy: obj.OnDestroy(); break;
				}
			}
			ListPool<object>.Lazy.Return(elements);
		}
		
		void IPoolObject.OnAcquire() {
			Notify(this, Notification.Acquire);
		}
		void IPoolObject.OnReturn() {
			Notify(this, Notification.Return);
			
		}
		void IPoolObject.OnDestroy() {
			Notify(this, Notification.Destroy);
			// Cleared first so the Unity OnDestroy callback raised by destroying the GameObject
			// does not report back to the pool.
			this.pool = null;
			if (this) {
				UnityEngine.UnityExtensions.Destroy(gameObject, false);
			}
		}
		
		Pool pool;
		
		Pool IHavePool.Pool {
			get { return pool; }
			set { pool = value; }
		}

		/// <summary> Gets the pool object. </summary>
		public Pool Pool {
			get { return pool; }
		}

		[ContextMenu("Release")]
		public bool Release() {
			return pool != null && pool.ReturnObject(this);
		}

		void OnDestroy() {
			// Only reached when Unity destroys it while it is still pooled.
			if (pool != null) {
				pool.DestroyObject(this);
			}
		}
	}
}
