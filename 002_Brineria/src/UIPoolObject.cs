/*
 * A base for pooled UI objects. It forwards the pool's acquire, return and destroy callbacks to
 * overridable hooks. It caches its transform and game object in Awake and clears them in
 * OnDestroy. Subclasses define Release to send themselves back to their pool.
 */
using System;
using UG = UnityEngine;
using BRARIMEX;

public abstract class UIPoolObject : UG.MonoBehaviour, IPoolObject
{
	[NonSerialized]
	[UG.HideInInspector]
	public UG.Transform transform;

	[NonSerialized]
	[UG.HideInInspector]
	public UG.GameObject gameObject;

	/// <summary>
	/// Explicit implementations keep the pool callbacks off the public surface and route them to
	/// the protected hooks.
	/// </summary>
	void IPoolObject.OnAcquire()
	{
		this.OnPoolAcquire();
	}

	void IPoolObject.OnReturn()
	{
		this.OnPoolReturn();
	}

	void IPoolObject.OnDestroy()
	{
		this.OnPoolDestroy();
	}

	public virtual void SetVisible(bool visible)
	{
	}

	public virtual void SetActive(bool active)
	{
		// Uses the cached gameObject, which is null before Awake and after OnDestroy.
		this.gameObject.SetActive(active);
	}

	/// <summary>
	/// Returns the instance to the pool.
	/// </summary>
	public abstract void Release();

	protected virtual void Awake()
	{
		this.transform = base.transform;
		this.gameObject = base.gameObject;
	}

	protected virtual void OnDestroy()
	{
		this.transform = null;
		this.gameObject = null;
	}

	protected virtual void OnPoolAcquire()
	{
	}

	protected virtual void OnPoolReturn()
	{
	}

	protected virtual void OnPoolDestroy()
	{
		// Destroying the pooled object removes its whole game object.
		UG.UnityExtensions.Destroy(this.gameObject);
	}
}
