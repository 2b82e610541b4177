using System;
using System.Diagnostics;
using UnityEngine;

namespace Brineria
{
	/// <summary>
	/// Component binded to Unity's GameObject. Notice that IsDispose value might return false although Destroy() has been called. This method
	/// does not destroy the object immediately, but it's being destroyed by Unity's internal game life cycle.
	/// </summary>
	public class RemoteComponent : RuntimeComponent, IRemoteComponent
	{
        /*---------------------------------------
         * Constructors
         *--------------------------------------*/
		#region Constructors

		protected RemoteComponent()
			: base(true)
		{}

		/// <summary>
		/// When runtime is true the base constructor submits the component to Runtime.
		/// </summary>
		protected RemoteComponent(bool runtime)
			: base(runtime)
		{}

		static RemoteComponent()
		{
			// Registers the default factory for RemoteComponent once, when the type is first used.
			BRARIMEX.Factory.Initialize<RemoteComponent>(() => new RemoteComponent());
		}

		#endregion

		/*---------------------------------------
         * Properties / Variables
         *--------------------------------------*/
		#region Properties / Variables

		protected const int AWAKE_STATE_BIT = 4;

		/// <summary>
		/// Null until SetGameObject runs, and cleared again by Dispose(true).
		/// </summary>
		protected UnityEngine.GameObject gameObject;

		public UnityEngine.GameObject GameObject
		{
			get { return gameObject; }
		}

		public UnityEngine.Transform Transform
		{
			get { return gameObject != null ? gameObject.transform : null; }
		}

		public override bool Enabled
		{
			get { return !objectState[DISABLED_STATE_BIT]; }
			// Setting true on a component that was disabled clears the flag and initializes it
			// only if it is not destroyed and already has a GameObject; otherwise initialization
			// waits for SetGameObject and a later enable.
			set
			{
				// If object state is the same, ignore..
				if (objectState[DISABLED_STATE_BIT] != value) return;

				// Update state
				objectState[DISABLED_STATE_BIT] = !value;

				// If false, wait for it to be reanabled.
				if (!value) return;

				// If it's destroyed, ignore
				if (objectState[IS_DESTROYED_STATE_BIT]) return;

				// If game object is null, wait for it to be assigned. If enabled, and game object is assigned, initialize it!
				if (gameObject == null) return;

				// Attempt to initialize
				Initialize();
			}
		}

		/// <summary>
		/// Also false while the GameObject is inactive in the hierarchy, even if the component
		/// itself is enabled.
		/// </summary>
		public override bool Active
		{
			get
			{
				// Check if disposed by request.
				if (objectState[IS_DESTROYED_STATE_BIT]) return false;

				// Check if it's been disabled.
				if (objectState[DISABLED_STATE_BIT]) return false;

				// Check if it's alive and its game object is active
				return gameObject != null && gameObject.activeInHierarchy;
			}
		}

		/// <summary>
		/// Unity's overloaded null check makes this false once the GameObject is destroyed, even
		/// before Dispose runs, which is what RemoveLeaks relies on.
		/// </summary>
		public override bool IsAlive
		{
			get
			{
				// Check if it's active by use.
				if (objectState[IS_DESTROYED_STATE_BIT]) return false;

				// Check if disposed by C#
				return gameObject != null;
			}
		}
		#endregion

		/*---------------------------------------
         * External
         *--------------------------------------*/
		#region External

		public RemoteEventUtility RemoteEvents
		{
			// Returns a new value wrapper each time; subscriptions are stored in RemoteEventSystem
			// and keyed by this component.
			get { return new RemoteEventUtility(this); }
		}

        #endregion

        /*---------------------------------------
         * Methods
         *--------------------------------------*/
		#region Methods

		public void Destroy(bool canDestroyAsset = false)
		{
			// The GameObject is saved first because Dispose(true) clears the field.
			var destroyObject = gameObject;
			Dispose(true);
			destroyObject.Destroy(canDestroyAsset);
		}

		#endregion

        /*---------------------------------------
         * Internal
         *--------------------------------------*/
		#region Internal

		internal void SetGameObject(GameObject value)
		{
			// The field is set even when the value is null, which leaves the component without an
			// object.
			gameObject = value;

			if (value == null)
			{
				UnityEngine.Debug.LogError("Trying to initialize remote component with non-existing game object!");
				return;
			}

			// If game object was set, and it's not awaken, initialize it now!
			if (objectState.Set(AWAKE_STATE_BIT))
				OnAwake();

			// It will call IRuntimeObject.OnInitialize() when Enabled is called after it has been enabled.
		}

		/// <summary>
		/// Sealed so subclasses clean up in OnDispose or OnFinalize; this method clears remote
		/// events on both paths.
		/// </summary>
		protected sealed override void Dispose(bool disposing)
		{
            // Continue with TinyDisposableObject's disposal code.
            base.Dispose(disposing);

            // Remove remote events
            RemoteEventSystem.ClearEvents(this);

            // Ensure that all resources have been disposed.
            if (disposing)
            {
                // OnDispose runs while gameObject is still assigned, so overrides can still reach
                // the object.
                OnDispose();
                gameObject = null;
            }
            else OnFinalize();
        }

		#endregion

        /*---------------------------------------
         * Virtual
         *--------------------------------------*/
		#region Virtual

		protected virtual void OnAwake()
		{}

		protected virtual void OnDispose()
		{}

		protected virtual void OnFinalize()
		{}

		#endregion

        /*---------------------------------------
         * Validations
         *--------------------------------------*/
		#region Validations

		[Conditional("UNITY_EDITOR")]
		protected void ValidateDispose()
		{
			// Compiled only into editor builds; in player builds the calls are removed and the
			// check never runs.
			if (IsDisposed)
				throw new ObjectDisposedException("Object has been disposed but you are trying to access it!");
		}

		#endregion

		/// <summary>
		/// Internal structure for remote events registry.
		/// </summary>
		public struct RemoteEventUtility
		{
			/// <summary>
			/// Subscriber used as the key for every add and remove made through this wrapper.
			/// </summary>
			public readonly IRemoteComponent component;

			public RemoteEventUtility(IRemoteComponent component)
			{
				this.component = component;
			}

			public event Action<UnityEngine.GameObject> Enable
			{
				add
				{ RemoteEventSystem.Subscribe(RemoteEventInfo.Enable(component, value)); }
				remove
				{ RemoteEventSystem.Unsubscribe(RemoteEventInfo.Enable(component, value)); }
			}

			public event Action<UnityEngine.GameObject> Disable
			{
				add
				{ RemoteEventSystem.Subscribe(RemoteEventInfo.Disable(component, value)); }
				remove
				{ RemoteEventSystem.Unsubscribe(RemoteEventInfo.Disable(component, value)); }
			}

			public event Action<UnityEngine.GameObject> ParentChanged
			{
				add
				{ RemoteEventSystem.Subscribe(RemoteEventInfo.ParentChanged(component, value)); }
				remove
				{ RemoteEventSystem.Unsubscribe(RemoteEventInfo.ParentChanged(component, value)); }
			}

			public event Action<UnityEngine.GameObject, UnityEngine.Collider> TriggerEnter
			{
				add
				{ RemoteEventSystem.Subscribe(RemoteEventInfo.TriggerEnter(component, value)); }
				remove
				{ RemoteEventSystem.Unsubscribe(RemoteEventInfo.TriggerEnter(component, value)); }
			}

			public event Action<UnityEngine.GameObject, UnityEngine.Collider> TriggerStay
			{
				add
				{ RemoteEventSystem.Subscribe(RemoteEventInfo.TriggerStay(component, value)); }
				remove
				{ RemoteEventSystem.Unsubscribe(RemoteEventInfo.TriggerStay(component, value)); }
			}

			public event Action<UnityEngine.GameObject, UnityEngine.Collider> TriggerExit
			{
				add
				{ RemoteEventSystem.Subscribe(RemoteEventInfo.TriggerExit(component, value)); }
				remove
				{ RemoteEventSystem.Unsubscribe(RemoteEventInfo.TriggerExit(component, value)); }
			}

			/// <summary>
			/// Tells remote event system that it needs physics callbacks.
			/// </summary>
			public void RequirePhysics()
			{
				// Asks RemoteEventSystem to provide physics callbacks for this GameObject; trigger
				// events need this.
				RemoteEventSystem.RequireEvents(component.GameObject, RemoteEventID.PHYSICS);
			}
		}
	}
}
