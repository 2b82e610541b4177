using System;
using Brineria.MVCS;
using UnityEngine;

namespace Brineria.Game.UI
{
	/// <summary>
	/// Component view of the application context: initialised on Awake, cloned with its object.
	/// </summary>
	public class UView : MonoBehaviour, IView, IVisibilitySwitch, ICloneable
	{
		protected bool initialized;
		private IEventDispatcher dispatcher;

		public IContext ParentContext
		{
			get { return Domain.App; }
		}

		public IEventDispatcher Dispatcher
		{
			get { return dispatcher ?? (dispatcher = new EventDispatcher()); }
		}

		protected virtual void Awake()
		{
			Initialize();
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public void Initialize()
		{
			if (initialized)
			{
				return;
			}

			initialized = true;
			OnInitialize();
		}

		protected virtual void OnInitialize()
		{
		}

		public virtual void SetVisible(bool value)
		{
			if (this && gameObject.activeSelf != value)
			{
				gameObject.SetActive(value);
			}
		}

		/// <summary>
		/// A copy of this object beside it, under the same parent.
		/// </summary>
		public object Clone()
		{
			var clone = Instantiate(gameObject, transform.parent, false);
			return clone.GetComponent(GetType());
		}

		public virtual void Dispose()
		{
			if (this)
			{
				Destroy(gameObject);
			}
		}
	}
}
