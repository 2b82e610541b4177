/*
 * Base component for pooled scene objects. It caches its own Transform and GameObject in public
 * fields that hide the inherited properties, and it forwards the pool's acquire, return and
 * destroy notifications to virtual hooks. Release hands the object back to its assigned pool.
 * Unity's OnDestroy clears the cached references and then passes the object to the pool's
 * DestroyObject.
 */
using UnityEngine;
using BRARIMEX.Collections;

namespace Brineria.Game
{
	public class PoolMonoBehaviour : MonoBehaviour, IHavePool, BRARIMEX.IPoolObject
	{
		/// <summary>
		/// Filled by InitCache in Awake and set back to null in OnDestroy, so reads before Awake or
		/// after destruction see null.
		/// </summary>
		[System.NonSerialized, HideInInspector]
		public Transform transform;
		
		[System.NonSerialized, HideInInspector]
		public GameObject gameObject;
		
		protected Pool pool;
		
		void BRARIMEX.IPoolObject.OnAcquire()
		{
			this.OnPoolAcquire();
		}
		void BRARIMEX.IPoolObject.OnReturn()
		{
			this.OnPoolReturn();
		}
		void BRARIMEX.IPoolObject.OnDestroy()
		{
			this.OnPoolDestroy();
		}
		
		
		
		public Pool Pool
		{
			get { return pool; }
			set { pool = value; }
		}
		
		[ContextMenu("Release")]
		public virtual bool Release()
		{
			return pool != null ? pool.ReturnObject(this) : false;
		}
		
		
		
		protected virtual void Awake()
		{
			InitCache();
		}
		protected virtual void OnDestroy()
		{
			// Release the reference to unity native object in advance.
			transform = null;
			gameObject = null;

			// Destroy pool content.
			if (pool != null)
				pool.DestroyObject(this);
		}
		
		protected virtual bool HasReadyCache()
		{
			// Uses Unity's bool conversion, so a destroyed Transform or GameObject counts as not
			// ready.
			return transform && gameObject;
		}
		protected virtual void InitCache()
		{
			transform = base.transform;
			gameObject = base.gameObject;
		}

		protected virtual void OnPoolAcquire()
		{
		}
		protected virtual void OnPoolReturn()
		{
		}
		protected virtual void OnPoolDestroy()
		{
			this.pool = null;
			// `this` is Unity's liveness check, which skips the destroy call once the component is
			// already destroyed.
			if (this) this.gameObject.Destroy(false);
		}
	}

}
