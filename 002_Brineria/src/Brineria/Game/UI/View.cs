using System;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows.Craft;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.Game.UI
{
	/// <summary>
	/// Base of the views: initialised once, before its first Start or when a links store or
	/// mediator requires it, with its own dispatcher for the events it raises.
	/// </summary>
	public class View : MonoBehaviour, IView, IVisibilitySwitch, IHintable, IDisposable, ICloneable
	{
		/// <summary>
		/// Links of a view.
		/// </summary>
		public class ElementLinker : uGUIElement.ElementLinker
		{
		}

		public static readonly EventID CLOSE = (EventID)"CLOSE";

		protected bool initialized;
		private bool hintEnabled;
		private bool disposed;
		protected IEventDispatcher dispatcher;
		private uGUIEventListener eventListener;

		public bool IsInitialized
		{
			get { return initialized; }
		}

		public IEventDispatcher Dispatcher
		{
			get { return dispatcher ?? (dispatcher = new EventDispatcher()); }
		}

		public GameObject GameObject
		{
			get { return gameObject; }
		}

		public RectTransform RectTransform
		{
			get { return transform as RectTransform; }
		}

		public uGUIEventListener EventListener
		{
			get { return eventListener ? eventListener : (eventListener = uGUIEventListener.Get(gameObject)); }
		}

		public bool Active
		{
			get { return this && gameObject.activeSelf; }
		}

		/// <summary>
		/// While enabled, pressing the view asks for its hint and releasing it hides the hint.
		/// </summary>
		public bool HintEnabled
		{
			get { return hintEnabled; }
			set
			{
				if (hintEnabled == value)
				{
					return;
				}

				hintEnabled = value;
				if (value)
				{
					EventListener.AddEvent(EventTriggerType.PointerDown, ShowHintHandler);
					EventListener.AddEvent(EventTriggerType.PointerUp, HideHintHandler);
				}
				else
				{
					EventListener.RemoveEvent(EventTriggerType.PointerDown, ShowHintHandler);
					EventListener.RemoveEvent(EventTriggerType.PointerUp, HideHintHandler);
					HideHintHandler();
				}
			}
		}

		public virtual void Initialize()
		{
			if (initialized)
			{
				return;
			}

			initialized = true;
			OnInitialize();
			ViewEvent.INITIALIZE.Emit<IView>(this);
		}

		protected virtual void OnInitialize()
		{
		}

		public virtual void ReleaseResources()
		{
		}

		public virtual void SetVisible(bool value)
		{
			if (this && gameObject.activeSelf != value)
			{
				gameObject.SetActive(value);
			}
		}

		protected void NotifyClose()
		{
			UIEvents.CLOSE.Emit<IView>(this, Dispatcher);
		}

		protected void ShowHintHandler(uGUIEventListener source = null)
		{
			Dispatcher.Emit(new HintEvent { target = this }, HintManager.ShowHint);
		}

		protected void HideHintHandler(uGUIEventListener source = null)
		{
			Dispatcher.Emit(new HintEvent { target = this }, HintManager.HideHint);
		}

		protected virtual void Start()
		{
			Initialize();
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
			Dispose();
		}

		protected virtual void OnDispose()
		{
		}

		/// <summary>
		/// A copy of this view's object beside it, under the same parent.
		/// </summary>
		public object Clone()
		{
			var clone = Instantiate(gameObject, transform.parent, false);
			return clone.GetComponent(GetType());
		}

		public void Dispose()
		{
			if (disposed)
			{
				return;
			}

			disposed = true;
			OnDispose();
		}
	}
}
