/*
 * Unity component base classes for the view and service layer. A UService binds itself into its
 * parent context as a constant under the type it reports, so factories deriving from UFactory
 * become reachable as IFactory<T>. Factories build an instance either by cloning a template view
 * or by cloning a prefab GameObject and taking a component from it. UFactory.Create then activates
 * the instance in the parent context and shows it. UState renders only when marked dirty, checking
 * from both Update and LateUpdate. ViewEvent provides the named event templates for views.
 */
using Brineria.MVCS;

namespace Brineria.Game.UI
{
    public abstract class UFactory<T> : UService, IFactory<T>
    {
        /// <summary>
        /// Only builds the instance; activation and visibility are handled by Create.
        /// </summary>
        protected abstract T DoCreate();

        #region IFactory<T> Members

        public override System.Type GetServicType()
        {
            return typeof(IFactory<T>);
        }

        public T Create()
        {
            // Order matters: the instance is created, then activated in ParentContext, and only
            // then made visible.
            var instance = this.DoCreate();

            // Activate newly created view
            this.ParentContext.Activate(instance);

            // Instances that do not implement IVisibilitySwitch are returned without changing
            // their visibility.
            if (instance is IVisibilitySwitch vs)
            {
                vs.SetVisible(true);
            }

            return instance;
        }

        #endregion
    }

    public class UPrefabGroup<T> : UDataGroup<T>
    {
        [UnityEngine.SerializeField] protected FactoryPrefab prefab;

        public FactoryPrefab Prefab { get { return this.prefab; } }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // A factory already assigned to viewFactory is kept; a PrefabFactory is created from
            // the serialized prefab only when none exists.
            if (this.viewFactory == null)
            {
                this.viewFactory = new PrefabFactory<IState<T>>(this.prefab);
            }
        }
    }

    public abstract class UService : UView
    {
        public abstract System.Type GetServicType();

        public virtual string GetServiceName()
        {
            return null;
        }

        protected override void OnInitialize()
        {
            // The binding is made before base initialization runs, so this instance can be
            // resolved as a service from that point on.
            var binding = this.ParentContext.Bind(this.GetServicType()).ToConstant(this);

            var serviceName = this.GetServiceName();
            // GetServiceName returns null by default, and in that case the binding stays unnamed.
            if (serviceName != null)
            {
                binding.WithName(serviceName);
            }

            base.OnInitialize();
        }
    }

    public abstract class UState : UView, System.IDisposable, IState
    {
        protected bool dirty = false;

        protected abstract void OnRender();

        public bool                 Dirty       { get{ return this.dirty; } }

        public void Render()
        {
            // The flag is cleared before OnRender, so if SetData is called during rendering the
            // view is marked dirty again and renders on the next check.
            this.dirty = false;
            this.OnRender();
        }

        protected virtual void Update()
        {
            // Checking in both Update and LateUpdate lets data set during Update by other
            // components render within the same frame.
            if( this.dirty )
            {
                this.Render();
            }
        }

        protected virtual void LateUpdate()
        {
            if( this.dirty )
            {
                this.Render();
            }
        }
    }

    public abstract class UState<TState> : UState, IState<TState>
    {
        protected TState data;

        public TState GetData()
        {
            return this.data;
        }

        public virtual void SetData(TState value)
        {
            this.data = value;
            // Rendering is deferred; it happens on the next Update or LateUpdate in which dirty is
            // still true.
            this.dirty = true;
        }
    }

    public class UViewFactory<T> : UFactory<T>
    {
        public UView view;

        protected sealed override T DoCreate()
        {
            return (T)this.view.Clone();
        }

        protected override void Awake()
        {
            base.Awake();

            // The template view is hidden so that only clones appear; Create shows a clone if it
            // implements IVisibilitySwitch.
            if (this.view != null)
            {
                this.view.SetVisible(false);
            }
        }
    }

    public class UViewFactory<T, TView> : UFactory<T>
        where TView : class, IView, System.ICloneable, T
    {
        public TView view;

        protected sealed override T DoCreate()
        {
            return (T)this.view.Clone();
        }

        protected override void Awake()
        {
            base.Awake();

            if (this.view != null)
            {
                this.view.SetVisible(false);
            }
        }
    }

    #region PrefabFactory
    [System.Serializable]
    public class FactoryPrefab
    {
        public UnityEngine.GameObject instance;
    }
    
    public class PrefabFactory<T> : IFactory<T>
        where T : class
    {
        public readonly FactoryPrefab prefab;

        public PrefabFactory()
        {
            this.prefab = new FactoryPrefab();
        }

        public PrefabFactory(FactoryPrefab prefab)
        {
            this.prefab = prefab;
        }


        public T Create()
        {
            var instance = this.prefab.instance;
            // The serialized GameObject is cloned on every call.
            var go = BRARIMEX.Utility.UnityTools.Clone(instance);
            var view = go.GetComponent<T>();
            if (view != null)
            {
                return view;
            }

            // A clone without a component of type T is destroyed before the exception, so a failed
            // call leaves no stray object behind.
            UnityEngine.UnityExtensions.Destroy(go);
            throw new System.InvalidOperationException(
                "Factory prefab instance does not provide component of " +
                "type " + typeof(T));
        }
    }
    #endregion

	public static class UViewExtensions
	{
		public static UnityEngine.GameObject GetGameObject(this IView view)
		{
			if (view == null)
			{
				return null;
			}

			if (view is IUnityView unityView)
			{
				return unityView.GameObject;
			}

			// The Unity bool check makes a destroyed component return null instead of its
			// gameObject.
			if (view is UnityEngine.Component component && component)
			{
				return component.gameObject;
			}

			return null;
		}
	}

	#region Events
	public static class ViewEvent
    {
        /// <summary>
        /// All view event templates are looked up in one scope for IView; the click name holds a
        /// {type} placeholder.
        /// </summary>
        private static readonly Brineria.MVCS.IEventScope scope = Brineria.MVCS.EventScopeFactory.OfType(typeof(IView), null);

        public static readonly Brineria.MVCS.EventTemplate<IView> INITIALIZE = (Brineria.MVCS.EventTemplate<IView>)scope.Require("VIEW-INITIALIZE");
        public static readonly Brineria.MVCS.EventTemplate<IView> CLICK = (Brineria.MVCS.EventTemplate<IView>)scope.Require("ui/{type}/click");
        public static readonly Brineria.MVCS.EventTemplate<IView> WINDOW_OPENING = (Brineria.MVCS.EventTemplate<IView>)scope.Require("ui/window/opening");
        public static readonly Brineria.MVCS.EventTemplate<IView> WINDOW_OPEN = (Brineria.MVCS.EventTemplate<IView>)scope.Require("ui/window/open");
        public static readonly Brineria.MVCS.EventTemplate<IView> WINDOW_CLOSING = (Brineria.MVCS.EventTemplate<IView>)scope.Require("ui/window/closing");
        public static readonly Brineria.MVCS.EventTemplate<IView> WINDOW_CLOSE = (Brineria.MVCS.EventTemplate<IView>)scope.Require("ui/window/close");

    }
    #endregion
}
