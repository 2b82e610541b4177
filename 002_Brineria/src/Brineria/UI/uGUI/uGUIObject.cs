/*
 * Base MonoBehaviour for UI elements: it registers itself in uGUIRegistry, caches its enclosing
 * Canvas and reports visibility changes as events. Visibility is edge-triggered. OnEnable and
 * SetVisible only mark it dirty, and LateUpdate compares GetVisible with the last reported state.
 * On a change it runs OnVisibleChanged, then the VISIBLE event, then OPEN or CLOSE. The canvas is
 * looked up lazily and again after a parent change, and Start uses that cached canvas to attach a
 * raycaster slave when the object has its own nested canvas. Dispose disposes the lazy dispose
 * notifier and every registered disposable, then destroys the GameObject; OnDestroy goes through
 * the same Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Disposables;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Reactive;
using BRARIMEX.Unity.Engine;
using BRARIMEX.Utility;
using UnityEngine;
using Component = UnityEngine.Component;

namespace Brineria.UI.uGUI
{
    [DisallowMultipleComponent]
    public class uGUIObject : MonoBehaviour, INotifyPropertyChanged, ICloneable<uGUIObject>, IDisposable, ICloneable, ICancelable, IRectTransform, ITransform, INotifyDispose
    {
        #region Public Fields

        /// <summary>
        /// Keys for the Events dictionary. OPEN or CLOSE follows VISIBLE each time the reported
        /// visibility flips.
        /// </summary>
        public static readonly string EVENT_OPEN = "OPEN";
        public static readonly string EVENT_CLOSE = "CLOSE";
        public static readonly string EVENT_VISIBLE = "VISIBLE";
        public static readonly string EVENT_REPAINT = "REPAINT";

        #endregion

        #region Private Fields

        
        /// <summary>
        /// Last visibility reported through events. It is seeded in Awake and Start, so the first
        /// check fires only on a real change.
        /// </summary>
        private bool _wasVisible;
        private bool _visibilityDirty;

        /// <summary>
        /// Starts true so the first canvas lookup runs. UpdateDirtyCanvas clears it and a parent
        /// change sets it again.
        /// </summary>
        protected bool isDirtyCanvas = true;
        protected Canvas cacheCanvas;

        protected CanvasGroup cacheCanvasGroup;
        /// <summary>
        /// True only when every CanvasGroup on this object and its ancestors is interactable, as
        /// computed in OnCanvasGroupChanged.
        /// </summary>
        protected bool canvasGroupAllowInteraction = true;

        #endregion

        #region Lazy Propeites

        protected readonly ReactiveProxy reactive;
        private List<IDisposable> _lazyDisposables;

        protected ActionDictionary<string, uGUIObject> objectEvents;

        protected INotifyDispose notifyDispose;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { reactive.PropertyChanged += value; }
            remove { reactive.PropertyChanged -= value; }
        }

        public event DisposeEventHandler<INotifyDispose> Disposing
        {
            // Subscribing creates the notifier on demand. Removing never creates one, so
            // unsubscribing before any subscription does nothing.
            add { LazyNotifyDispose().Disposing += value; }
            remove
            {
                if (notifyDispose != null)
                {
                    notifyDispose.Disposing -= value;
                }
            }
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region Lazy Events

        public ActionDictionary<string, uGUIObject> Events
        {
            // Created on first access. ExecuteEvent skips objects whose dictionary was never
            // created, so raising an event allocates nothing when there are no listeners.
            get { return objectEvents ?? (objectEvents = new ActionDictionary<string, uGUIObject>()); }
        }

        protected void ExecuteEvent(string eventID)
        {
            if(objectEvents != null)
            {
                objectEvents.Execute(eventID, this);
            }
        }

        #endregion

        #region Event Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets the transform.
        /// </summary>
        /// <value>The transform.</value>
        public Transform Transform
        {
            get { return transform; }
        }

        public RectTransform RectTransform
        {
            get { return transform as RectTransform; }
        }

        #endregion

        #region Canvas

        public Canvas Canvas
        {
            get { return GetLazyCanvas(); }
        }

        public bool HasSelfCanvas
        {
            get { return cacheCanvas && cacheCanvas.transform == transform; }
        }

        #endregion

        #region Positions

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        public Vector3 Position
        {
            get
            {
                var self = transform;
                // The transform's bool check covers a destroyed object: it reads as the zero
                // vector and writes are ignored. The other transform accessors below follow the
                // same pattern.
                return self ? self.position : default(Vector3);
            }
            set
            {
                var self = transform;
                if (self)
                {
                    self.position = value;
                }
            }
        }

        public Vector3 LocalPosition
        {
            get
            {
                var self = transform;
                if(!self)
                {
                    return default(Vector3);
                }

                var position = self.position;

                var rectTransform = self as RectTransform;
                if(!rectTransform)
                {
                    return position;
                }

                // For a RectTransform, x and y come from anchoredPosition while z keeps the world
                // z. The setter writes only x and y to anchoredPosition.
                var anchored = rectTransform.anchoredPosition;
                position.x = anchored.x;
                position.y = anchored.y;
                return position;
            }
            set
            {
                var self = transform;
                if (!self)
                {
                    return;
                }

                var rectTransform = self as RectTransform;
                if (rectTransform)
                {
                    rectTransform.anchoredPosition = new Vector2(value.x, value.y);
                }
                else
                {
                    self.localPosition = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the euler.
        /// </summary>
        /// <value>The euler.</value>
        public Vector3 LocalEuler
        {
            get { return transform ? transform.localEulerAngles : default(Vector3); }
            set
            {
                var self = transform;
                if (self)
                {
                    self.localEulerAngles = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the scale.
        /// </summary>
        /// <value>The scale.</value>
        public Vector3 LocalScale
        {
            get { return transform ? transform.localScale : default(Vector3); }
            set
            {
                var self = transform;
                if (self)
                {
                    self.localScale = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the size delta.
        /// </summary>
        /// <value>The size delta.</value>
        public Vector2 Size
        {
            get
            {
                var self = transform as RectTransform;
                return self ? self.sizeDelta : default(Vector2);
            }
            set
            {
                var self = transform as RectTransform;
                if (self)
                {
                    self.sizeDelta = value;
                }
            }
        }

        public Rect LocalRect
        {
            get
            {
                var rectTransform = transform as RectTransform;
                return rectTransform ? rectTransform.rect : default(Rect);
            }
        }

        public Rect Rect
        {
            get { return (transform as RectTransform).GetRect(true); }
        }

        #endregion

        #region Disposable Events

        /// <summary>
        /// Holds disposables that Dispose releases; created on first access.
        /// </summary>
        protected List<IDisposable> LazyDisposables
        {
            get { return _lazyDisposables ?? (_lazyDisposables = new List<IDisposable>()); }
        }

        #endregion

        #region Constructors

        protected uGUIObject()
        {
            // Created in the constructor rather than in Awake, so PropertyChanged subscriptions
            // work before Awake runs.
            reactive = new ReactiveProxy(this);
        }

        #endregion

        #region Monobehaviour

        protected virtual bool AutoRegistry
        {
            get { return true; }
        }

        protected virtual void Awake()
        {
            if(AutoRegistry)
            {
                uGUIRegistry.Mono.Add(this);
            }

            // Resolves the canvas before GetVisible, which reads it.
            UpdateDirtyCanvas();
            _wasVisible = GetVisible();
        }

        protected virtual void Start()
        {
            _wasVisible = GetVisible();
            // Relies on cacheCanvas having been filled during Awake, because HasSelfCanvas reads
            // the field without doing a lookup.
            InitializeSelfCanvas();
        }

        protected virtual void OnEnable()
        {
            // Only sets the flag; the events fire from the next LateUpdate rather than during
            // enabling.
            SetVisibilityDirty();
        }

        protected virtual void OnDisable()
        {
            // Checks at once, because a disabled behaviour receives no LateUpdate to do it later.
            UpdateVisibilityEvents();
        }

        protected virtual void LateUpdate()
        {
            if (!_visibilityDirty)
            {
                return;
            }

            _visibilityDirty = false;
            UpdateVisibilityEvents();
        }

        protected virtual void OnDestroy()
        {
            // Dispose runs first, so subclass cleanup and event clearing happen before the object
            // leaves the registry.
            Dispose();
            
            uGUIRegistry.Mono.Remove(this);
            cacheCanvas = null;
        }

        protected virtual void OnTransformParentChanged()
        {
            // Only flags the cache; the next GetLazyCanvas call repeats the parent lookup.
            isDirtyCanvas = true;
        }

        protected virtual void OnCanvasGroupChanged()
        {
            // Pooled list that is reused for each level and returned at the end.
            var cacheGroups = ListPool<Component>.Lazy.Get();

            cacheCanvasGroup = this.GetComponentQuick<CanvasGroup>();
            canvasGroupAllowInteraction = true;

            var parent = transform;
            // Walks from this transform to the root and stops at the first level holding a
            // non-interactable group. A level with no groups passes, because TrueForAll on an
            // empty list is true. The group on this object itself is cached separately for
            // GetVisible's alpha check.
            while(parent != null && canvasGroupAllowInteraction)
            {
                parent.GetComponents(typeof(CanvasGroup), cacheGroups);
                canvasGroupAllowInteraction = cacheGroups.TrueForAll(x => ((CanvasGroup)x).interactable);

                parent = parent.parent;
                cacheGroups.Clear();
            }

            ListPool<Component>.Lazy.Return(cacheGroups);
        }

        #endregion

        #region Visibility

        /// <summary>
        /// Gets a value indicating whether this instance is active.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        public virtual bool IsActive
        {
            // The this check is Unity's destroyed-object test, so a destroyed instance reports
            // false before isActiveAndEnabled is read.
            get { return this && isActiveAndEnabled; }
        }

        public virtual bool IsDestroyed()
        {
            return !this;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Moana.UI.uGUI.uGUIObject"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible
        {
            get { return GetVisible(); }
            set { SetVisible(value); }
        }

        /// <summary>
        /// Gets the visible statues.
        /// </summary>
        /// <returns></returns>
        protected virtual bool GetVisible()
        {
            // Any failed check means hidden. Only the CanvasGroup on this object is checked for
            // alpha, and an object with no canvas found still counts as visible.
            if(!IsActive)
            {
                return false;
            }

            if(!gameObject.activeInHierarchy)
            {
                return false;
            }

            if(cacheCanvasGroup && cacheCanvasGroup.alpha <= 0)
            {
                return false;
            }

            //lazy cache canvas
            if (GetLazyCanvas() && !cacheCanvas.isActiveAndEnabled)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the visible state.
        /// </summary>
        /// <param name="value">If set to <c>true</c> value.</param>
        protected virtual void SetVisible(bool value)
        {
            if (IsDestroyed())
            {
                return;
            }

            // Hiding triggers OnDisable here, which runs the visibility check before the rest of
            // this method changes the canvas or the GameObject.
            enabled = value; //OnEnable, OnDisable

            //Method SetActive alters MonoBehavior#enabled, if using CanvasGroup control the visibles that way...
            bool useActive = true;         

            //Consider object transform's Canvas if is a root
            var lazyCanvas = GetLazyCanvas();
            // An own canvas is switched on when showing but is not switched off when hiding.
            if (HasSelfCanvas)
            {
                useActive = false;
                if(value)
                {
                    lazyCanvas.enabled = true; //enable if disabled
                }
            }

            if (cacheCanvasGroup)
            {
                useActive = false;
                cacheCanvasGroup.SetVisible(value);
            }

            //Hate when this happens, but alas it needs to be done for disabled CanvasGroups that are set visible.
            useActive = true;

            //Unity now consolidates the Hierarchy cached at native level now 5.3.X...
            if (useActive)
            {
                // useActive is true at this point on every call, so the GameObject's active flag
                // always follows value.
                gameObject.SetActive(value);
            }

            //No need to test if parent is enabled because we are setting ourselves enabled/true yet unity lets us comeback about it later.
            if (value && !gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }

            // Makes the next LateUpdate report the final state. When hiding, OnDisable may already
            // have reported it, and the later check then sees no change.
            SetVisibilityDirty();
        }

        protected virtual void OnVisibleChanged()
        {
        }

        protected void SetVisibilityDirty()
        {
            _visibilityDirty = true;
        }

        private void UpdateVisibilityEvents()
        {
            var visible = GetVisible();
            // Events fire only on a change, so repeated calls in the same state are silent.
            if(_wasVisible == visible)
            {
                return;
            }

            ExecuteVisibleEvent(visible);
            _wasVisible = visible;
        }

        private void ExecuteVisibleEvent(bool visible)
        {
            // The subclass hook runs first, then VISIBLE, then OPEN or CLOSE; every event receives
            // this object.
            OnVisibleChanged();
            ExecuteEvent(EVENT_VISIBLE);
            ExecuteEvent(visible ? EVENT_OPEN : EVENT_CLOSE);
        }

        #endregion

        #region IDisposable Members

        public bool IsDisposed
        {
            // While notifyDispose is null only the destroyed state is reported.
            get { return IsDestroyed() || (notifyDispose != null && ((ICancelable)notifyDispose).IsDisposed); }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing,
        /// or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if(notifyDispose != null)
            {
                // The notifier is dropped after disposal, so a later Disposing subscription
                // creates a fresh one.
                notifyDispose.TryDispose();
                notifyDispose = null;
            }

            if(_lazyDisposables != null)
            {
                // Count is read once. Each entry is disposed in insertion order, and the list is
                // then emptied but kept.
                for(int i = 0, count = _lazyDisposables.Count; i < count; i++)
                {
                    _lazyDisposables[i].TryDispose();
                }

                _lazyDisposables.Clear();
            }

            // Skipped when the object is already destroyed.
            if(this)
            {
                base.gameObject.Destroy(false);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion

        #region Lazy INotifyDispose

        protected INotifyDispose LazyNotifyDispose()
        {
            // Created once and wired to OnDispose, which forwards to the virtual Dispose(bool).
            if (notifyDispose != null)
            {
                return notifyDispose;
            }

            notifyDispose = new DisposableObject();
            notifyDispose.Disposing += OnDispose;
            return notifyDispose;
        }

        private void OnDispose(INotifyDispose source, bool disposing)
        {
            // Subclass cleanup runs in both cases, but handlers on reactive are cleared only when
            // disposing is true.
            Dispose(disposing);

            if (!disposing)
            {//skip disposing logic if disposing is false
                return;
            }

            //Clear all current events
            reactive.ClearEvents();
        }

        #endregion

        #region Clone

        /// <summary>
        /// Clones this instance.
        /// - does not currently support recursion.
        /// </summary>
        /// <returns>Returns a cloned uGUIObject instance.</returns>
        public virtual uGUIObject Clone()
        {
            // Copies the whole GameObject and places the copy under the same parent with the
            // original's local position, rotation and scale. The copy goes directly after the
            // original among its siblings. SetParent with false keeps local values rather than
            // world ones.
            var active = gameObject;
            var activeTransform = active.transform;

            var cloneObject = Instantiate(active);
            var cloneTransform = cloneObject.transform;
            // DisallowMultipleComponent allows at most one uGUIObject on the root, so this returns
            // the copy of this component.
            var cloneComponent = cloneTransform.GetComponent<uGUIObject>();

            cloneTransform.SetParent(activeTransform.parent, false);
            cloneTransform.localPosition = activeTransform.localPosition;
            cloneTransform.localRotation = activeTransform.localRotation;
            cloneTransform.localScale = activeTransform.localScale;
            cloneTransform.SetSiblingIndex(activeTransform.GetSiblingIndex() + 1);

            return cloneComponent;
        }

        #endregion

        #region Canvas Property

        protected Canvas GetLazyCanvas()
        {
            UpdateDirtyCanvas();
            return cacheCanvas;
        }

        protected void UpdateDirtyCanvas()
        {
            // With RequireCanvas, a missing cached canvas comes from RequireComponent on this
            // object and the dirty flag is not consulted. Otherwise a dirty cache is refilled from
            // the nearest Canvas on this object or a parent, inactive ones included. The flag
            // clears in both cases.
            if (RequireCanvas && !cacheCanvas)
            {
                cacheCanvas = this.RequireComponent<Canvas>();
            }
            else if (isDirtyCanvas)
            {
                cacheCanvas = this.GetComponentInParent<Canvas>(true);
            }
            isDirtyCanvas = false;
        }

        protected virtual bool RequireCanvas { get { return false; } }

        /// <summary>
        /// Adds GraphicRaycasterSlave component when Objects' transform
        /// has a Canvas Component but is not the root Canvas.
        /// - The component will detect the appropriate GraphicRaycaster
        /// </summary>
        protected void InitializeSelfCanvas()
        {
            // Nothing to do without an own canvas, or when this object already has a raycaster.
            if (!HasSelfCanvas || this.GetComponentQuick<UnityEngine.EventSystems.BaseRaycaster>())
            {
                return;
            }

            if (cacheCanvas.isRootCanvas)
            {//no need to slave a root raycaster
                return;
            }

            //get the root canvas to slave off
            Canvas rootLookup = null;

            // Starts at this transform, which is not a root canvas, and climbs to the first Canvas
            // that is a root. rootLookup is reset on each miss, so it stays null when no root is
            // found.
            for (Transform parent = transform; parent != null; parent = parent.parent)
            {
                rootLookup = parent.GetComponentQuick(typeof(Canvas)) as Canvas;
                if (rootLookup && rootLookup.isRootCanvas)
                {
                    break;
                }

                rootLookup = null;
            }

            if (!rootLookup)
            {
                return;
            }

            var rootCaster = rootLookup.GetComponentQuick(typeof(UnityEngine.UI.GraphicRaycaster)) as UnityEngine.UI.GraphicRaycaster;
            if (!rootCaster)
            {
                return;
            }

            // The slave is added only when the root canvas has a GraphicRaycaster, and that
            // raycaster becomes its driver.
            var slaveCaster = this.RequireComponent<uGUIGraphicRaycasterSlave>();
            slaveCaster.Driver = rootCaster;
        }

        #endregion

        #region Overrides
        
        public override string ToString()
        {
            // The type name followed by the hierarchy text from GetHierarchy.
            return GetType() + ": " + this.GetHierarchy();
        }

        #endregion
    }
}
