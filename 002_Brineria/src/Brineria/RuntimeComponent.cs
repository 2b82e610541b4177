using System.Runtime.CompilerServices;

namespace Brineria
{
	/// <summary>
	/// Base implementation of IRuntimeComponent. Use this only to implement a none disposable pure component object.
	/// </summary>
	public abstract class RuntimeComponent : BRARIMEX.TinyDisposableObject, IRuntimeComponent
	{
        /*---------------------------------------
         * Constructors
         *--------------------------------------*/
		#region Constructors

		protected RuntimeComponent()
		{
			// The identity hash of the object is used as the ID, so two live components can still
			// share a value.
			componentID = RuntimeHelpers.GetHashCode(this);
		}
		
		protected RuntimeComponent (bool autoTick)
		{
			componentID = RuntimeHelpers.GetHashCode(this);

			// Only the runtime overload registers the component with Runtime; the parameterless
			// constructor does not.
			if (autoTick)
				Runtime.Submit(this);
		}

		#endregion

        /*---------------------------------------
         * Properties / Variables
         *--------------------------------------*/
		#region Properties / Variables

		/// <summary>
		/// Unique identifier for the runtime component.
		/// </summary>
		protected readonly int componentID;

        #endregion

        /*---------------------------------------
         * Lifecycle
         *--------------------------------------*/
		#region Lifecycle

        /// <summary>
        /// Initializes the object. This method is used for delay loading.
        /// </summary>
        public void Initialize()
        {
            // Sets the flag only after OnInitialize returns; if it throws, a later call tries
            // again.
            if (objectState[INITIALIZED_STATE_BIT]) return;
            OnInitialize();
            objectState.value |= 1 << INITIALIZED_STATE_BIT;
        }

        /// <summary>
        /// Called once when the component is initialized.
        /// </summary>
        protected virtual void OnInitialize()
        {}

		#endregion

		/*---------------------------------------
         * Internal
         *--------------------------------------*/
		#region Internal

		protected const int DISABLED_STATE_BIT = 2;
		protected const int INITIALIZED_STATE_BIT = 3;

		/// <summary>
		/// Every disposed component is revoked from Runtime, including ones that were never
		/// submitted.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Continue with TinyDisposableObject's disposal code.
			base.Dispose(disposing);

			// Remove from runtime instance.
			Runtime.Revoke(this);
		}

		#endregion

        #region IComponent implementation

		/// <summary>
		/// Unique identifier for the runtime component.
		/// </summary>
		public int ComponentID
		{
			get { return componentID; }
		}

		/// <summary>
		/// The component needs to call be enabled so you can receive message. Initialization will be called after it has been enabled.
		/// </summary>
		public virtual bool Enabled
		{
			// Components start enabled because the stored bit is DISABLED, which is clear by
			// default.
			get { return !objectState[DISABLED_STATE_BIT]; }
			set
			{
				// If object state is the same, ignore..
				if (objectState[DISABLED_STATE_BIT] != value) return;

				// Enable or disable?
				objectState[DISABLED_STATE_BIT] = !value;

				// If false, wait for it to be enabled...
				if (!value) return;

				// It's dead?
				if (objectState[IS_DESTROYED_STATE_BIT]) return;

				// Attempt to initialize
				Initialize();
			}
		}
		/// <summary>
		/// The component will not call receive message when it's inactive (e.g. it has been destroyed or enabled/awake = false).
		/// </summary>
		public virtual bool Active
		{
			get
			{
				if (objectState[DISABLED_STATE_BIT]) return false;
				if (objectState[IS_DESTROYED_STATE_BIT]) return false;
				return true;
			}
		}
		/// <summary>
		/// Check if the game object has been destroyed.
		/// </summary>
		public virtual bool IsAlive
		{
			// Only the destroyed bit decides this; RemoteComponent adds a GameObject check.
			get { return !objectState[BRARIMEX.TinyDisposableObject.IS_DESTROYED_STATE_BIT]; }
		}

		/// <summary>
		/// Whether the component has been initialized.
		/// </summary>
		public bool Initialized
		{
			get { return objectState[INITIALIZED_STATE_BIT]; }
		}

		#endregion
        
	}
}
