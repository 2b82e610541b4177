/*
 * A uGUI window that registers itself with WindowRegistry and AutomationSystem on Awake and
 * unregisters on destroy. Showing, enabling, hiding and disabling emit the WINDOW_OPENING,
 * WINDOW_OPEN, WINDOW_CLOSING and WINDOW_CLOSE view events, and the closing flag keeps
 * WINDOW_CLOSING to one emission per close. A clickout listener is switched on while the window is
 * visible; on a pointer click it closes the window, optionally replaying that click first. Focus
 * handling depends on the window type. Automation requests are answered by a coroutine that waits
 * several yields and then tries preface, body and postface actions in that order.
 */
using System;
using Brineria.Automation;
using Brineria.Game.Automation;
using Promises;
using UnityEngine;
using UnityEngine.EventSystems;
using BRARIMEX.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Brineria.MVCS;
using UnityEngine.SceneManagement;
using Brineria.Game.UI;

namespace Brineria.UI.uGUI
{
    public class uGUIWindow : uGUIElement, IAutomationUnit, IAutomationBehavior, IUIWindow, ICloneable<uGUIWindow>
    {
        /// <summary>
        /// Set when AnimateVisibility has emitted WINDOW_CLOSING, so that OnDisable does not emit
        /// it again; cleared on show, on enable and after disable.
        /// </summary>
        protected bool closing;

        [SerializeField]
        protected WindowType windowType;

        [SerializeField]
        protected GameObject windowRoot;

        [SerializeField]
        protected uGUIEventListener clickout;

        /// <summary>
        /// When true, a non-forced clickout replays the captured click through EventSystemTools
        /// before the window closes.
        /// </summary>
        protected bool retryEventsWhenClickOut;

        internal Game.Automation.uGUIWindowUnit windowUnit;

        protected IAutomationBehavior automationUnit;

        uGUIWindow ICloneable<uGUIWindow>.Clone()
        {
            return CloneWindow();
        }

        bool IAutomationUnit.IsAvailable
        {
            get
            {
                return this.IsAutomationAvailable();
            }
        }

        bool IAutomationBehavior.IsAvailable
        {
            get
            {
                return this.IsAutomationAvailable();
            }
        }

        IAutomationBehavior IAutomationUnit.Behavior
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// windowUnit must exist before CreateAutomationUnit runs, because the default
        /// implementation returns it; both are created once and then reused.
        /// </summary>
        IUnitAction IAutomationBehavior.Resolve(IAutomationActor actor)
        {
            if(this.windowUnit == null)
            {
                this.windowUnit = new Game.Automation.uGUIWindowUnit(this);
            }

            if (this.automationUnit == null)
            {
                this.automationUnit = this.CreateAutomationUnit();
            }

            return this.ResolveAutomation(actor);
        }

        public WindowType WindowType
        {
            get
            {
                return this.windowType;
            }

            set
            {
                this.windowType = value;
            }
        }

        public GameObject WindowRoot
        {
            get
            {
                // Falls back to this component's GameObject when no separate root is assigned, so
                // cloning and disposal then act on that object.
                return this.windowRoot ? this.windowRoot : this.gameObject;
            }
        }

        protected override void SetVisible(bool value)
        {
            // This method only activates windowRoot when showing, while the clickout receiver
            // follows the value in both directions.
            if(IsDestroyed())
                return;

            base.SetVisible(value);

            if(value)
            {
                if(this.windowRoot != null)
                    this.windowRoot.SetActive(true);
            }
            
            this.SetActiveClickOutReceiver(value);
        }

        protected override void OnAnimateVisibilityComplete(bool setVisible)
        {
            base.OnAnimateVisibilityComplete(setVisible);

            // Focus is reapplied once a show animation finishes, in addition to the pass made in
            // OnEnable.
            if (setVisible)
            {
                this.ProcessFocusOnEnable();
            }
        }

        public override void AnimateVisibility(bool setVisible)
        {
            if (setVisible)
            {
                // WINDOW_OPENING is emitted only when the window is not already visible, so
                // repeated show calls do not announce it twice.
                if (!this.Visible)
                {
                    EventTemplateExtensions.Emit<IView>(ViewEvent.WINDOW_OPENING, this);
                }
            }
            else
            {
                // WINDOW_CLOSING is emitted at most once per close, and never while
                // animateToVisible holds a value.
                if(!this.animateToVisible.HasValue && !this.closing)
                {
                    this.closing = true;
                    EventTemplateExtensions.Emit<IView>(ViewEvent.WINDOW_CLOSING, this);
                }
            }

            if (setVisible)
                this.closing = false;

            base.AnimateVisibility(setVisible);
        }

        protected virtual void ProcessFocusOnEnable()
        {
            switch (this.windowType)
            {
                case WindowType.Modal:
                {
                    // A modal window takes focus only when the window attached under the context
                    // key is a uGUIWindow with a different focus object; with no such window
                    // nothing changes.
                    var f = FocusService.Mono.UI.GetAttachment(FocusService.ContextWindowKey);

                    var activeContext = f as uGUIWindow;

                    if(activeContext != null && activeContext.FocusObject != this.FocusObject)
                        this.FocusObject.Focus(true);
                }

                break;

                case WindowType.Context:
                {
                    // Context windows attach their focus object under "CONTEXT"; other window
                    // types do nothing in this method.
                    this.FocusObject.Attach("CONTEXT");
                }

                break;
            }
        }

        public override bool CanLoseFocus(FocusScope scope, object other)
        {
            if(base.CanLoseFocus(scope, other) == false)
                return false;

            // Unknown and Context windows give up focus only when the reason is a pointer click or
            // is not a UIFocusReason. Every other type gives it up whenever the base check allows.
            switch(this.windowType)
            {
                case WindowType.Unknown:
                case WindowType.Context:
                {
                    var reason = (scope.Reason as UIFocusReason);

                    if(reason != null)
                    {
                        var id = reason.FocusEventID;

                        switch(id)
                        {
                            case UIFocusEventType.PointerClick:
                            {
                                return true;
                            }
                        }

                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            return true;
        }

        protected override void Awake()
        {
            base.Awake();

            WindowRegistry.Mono.Add(this);

            // The virtual AutomationPriority, -1000 by default, fixes the unit's priority at
            // registration.
            AutomationSystem.SubmitUnit(this, this.AutomationPriority);
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnEnable()
        {
            // closing is cleared before the base enable runs, so that a later hide can emit
            // WINDOW_CLOSING again.
            this.closing = false;

            base.OnEnable();

            this.SetActiveClickOutReceiver(true);

            this.ProcessFocusOnEnable();

            EventTemplateExtensions.Emit<IView>(ViewEvent.WINDOW_OPEN, this);
        }

        protected override void OnDisable()
        {
            // Disabling without an animated hide still emits WINDOW_CLOSING before WINDOW_CLOSE,
            // keeping the pair in order.
            if(!this.closing)
            {
                EventTemplateExtensions.Emit<IView>(ViewEvent.WINDOW_CLOSING, this);
            }

            this.closing = false;

            base.OnDisable();
            this.SetActiveClickOutReceiver(false);

            // The focus object is blurred before WINDOW_CLOSE is emitted.
            this.FocusObject.Blur(true);

            EventTemplateExtensions.Emit<IView>(ViewEvent.WINDOW_CLOSE, this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            WindowRegistry.Mono.Remove(this);

            AutomationSystem.RemoveUnit(this);

            // The clickout listener is destroyed together with the window.
            UnityEngine.UnityExtensions.Destroy(this.clickout, false);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // Disposing destroys the whole window root, which is this GameObject itself when
                // no windowRoot is set.
                UnityEngine.UnityExtensions.Destroy(this.WindowRoot, false);
            }
        }

        protected override bool RequireCanvas
        {
            get
            {
                return true;
            }
        }

        public uGUIEventListener Clickout
        {
            get
            {
                return this.clickout;
            }

            set
            {
                this.clickout = value;
            }
        }

        protected bool RetryEventsWhenClickOut
        {
            get
            {
                return this.retryEventsWhenClickOut;
            }

            set
            {
                this.retryEventsWhenClickOut = value;
            }
        }

        protected void SetActiveClickOutReceiver(bool value)
        {
            UnityTools.TrySetActive(this.clickout, value);

            if (value)
                this.clickout.TrySubscribe(UnityEngine.EventSystems.EventTriggerType.PointerClick, this.OnClickOut);
            else
                this.clickout.TryUnsubscribe(UnityEngine.EventSystems.EventTriggerType.PointerClick, this.OnClickOut);
        }

        /// <summary>
        /// Clickouts are ignored during the primary tutorial. Otherwise the receiver is switched
        /// off first so a second click cannot re-enter, the click is optionally replayed, and then
        /// the window is closed.
        /// </summary>
        protected virtual void OnClickOut(uGUIEventListener source)
        {
            if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial() == true)
                return;

            this.SetActiveClickOutReceiver(false);

            this.ExecuteClickOut(source, false);

            UIExtensions.Close(this, true);
        }

        /// <summary>
        /// Returns the GameObject produced by replaying a PointerClick. It returns null when there
        /// is no source, when the source's event type is anything else, or, unless the call is
        /// forced, when retry is off or the source is disabled.
        /// </summary>
        protected GameObject ExecuteClickOut(uGUIEventListener source, bool forcibly)
        {
            if (source == null)
                return null;

            if(forcibly == false)
            {
                if(this.retryEventsWhenClickOut == false)
                    return null;

                if (source.enabled == false)
                    return null;
            }

            var eventType = source.EventType;

            switch (eventType)
            {
                case EventTriggerType.PointerClick:
                {
                    return EventSystemTools.ExecuteEvent(EventSystem.current, source.PointerData, eventType);
                }
            }

            return null;
        }


        public override uGUIObject Clone()
        {
            return this.CloneWindow();
        }

        /// <summary>
        /// The path from the root to this component's transform is recorded before instantiating,
        /// so the matching window can be found inside the copy. The copy then joins the original's
        /// parent with the same local position, rotation and scale.
        /// </summary>
        protected virtual uGUIWindow CloneWindow()
        {
            var wr = this.WindowRoot;
            var t = wr.transform;

            var path = UnityTools.GetPathOf(t, this.transform, '/');
            var clone = UnityEngine.Object.Instantiate(wr);
            var transform = UnityTools.FindByPath(clone.transform, path, '/');
            var result = transform.GetComponent<uGUIWindow>();

            // worldPositionStays is false, so the copied local values apply relative to the shared
            // parent.
            clone.transform.SetParent(t.parent, false);
            clone.transform.localPosition = t.localPosition;
            clone.transform.localRotation = t.localRotation;
            clone.transform.localScale = t.localScale;

            return result;
        }
        protected virtual int AutomationPriority
        {
            get
            {
                return -1000;
            }
        }
        public virtual IEnumerable<GameObject> GetAutomationButtons(IAutomationActor actor)
        {
            return null;
        }

        public virtual bool IsAutomationAvailable()
        {
            return this.Visible;
        }

        protected virtual IAutomationBehavior CreateAutomationUnit()
        {
            return this.windowUnit;
        }

        /// <summary>
        /// The returned PromiseUnitAction is already executing; it completes when AsyncResolver
        /// resolves or rejects the deferred.
        /// </summary>
        protected IUnitAction ResolveAutomation(IAutomationActor actor)
        {
            var output = new Deferred();
            PromiseHelpers.AsPromise(this.AsyncResolver(actor, output));

            var result = new PromiseUnitAction(output);
            result.Execute(actor);
            
            return result;
        }

        /// <summary>
        /// Returns the first non-null action from preface, body and postface, or null when none of
        /// them applies.
        /// </summary>
        private IUnitAction DoResolveAutomation(IAutomationActor actor)
        {
            IUnitAction result;

            result = this.ResolveAutomationPreface(actor);
            if (result != null) return result;

            result = this.ResolveAutomationBody(actor);
            if (result != null) return result;

            result = this.ResolveAutomationPostface(actor);
            if (result != null) return result;


            return null;
        }

        protected virtual IUnitAction ResolveAutomationPreface(IAutomationActor actor)
        {
            var knownPolicy = actor.GetKnownPolicy();

            switch(knownPolicy.type)
            {
                case KnownPolicy.Type.Accurate:
                {
                    // Under an Accurate known policy, a window in the middle of a visibility
                    // transition first waits for that transition to end.
                    if(this.IsVisibilityTransition)
                    {
                        return this.windowUnit.WaitVisibilityTransition;
                    }
                }

                break;
            }

            return null;
        }

        private IEnumerator AsyncResolver(IAutomationActor actor, Deferred deferred)
        {
            // Resolution is held back by five yields before any action is chosen.
            for (int i = 0; i < 5; ++i)
                yield return null;

            var action = this.DoResolveAutomation(actor);

            if (action == null)
            {
                deferred.Reject(null);
                yield break;
            }

            action.Execute(actor);

            // The action is polled once per yield until it leaves Running. Success then resolves
            // the deferred and Failure rejects it, while None or an unknown state throws.
            while (action.State == UnitActionState.Running)
                yield return null;

            switch(action.State)
            {
                case UnitActionState.None:
                {
                    throw new ArgumentOutOfRangeException();
                }

                case UnitActionState.Running:
                break;

                case UnitActionState.Success:
                {
                    deferred.Resolve();
                }

                break;

                case UnitActionState.Failure:
                {
                    deferred.Reject(null);
                }

                break;

                default:
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Empty hook for subclasses; returning an action here takes precedence over the postface.
        /// </summary>
        protected virtual IUnitAction ResolveAutomationBody(IAutomationActor actor)
        {
            return null;
        }

        protected virtual IUnitAction ResolveAutomationPostface(IAutomationActor actor)
        {
            // By default this resolves through windowUnit, because CreateAutomationUnit returns
            // it.
            return this.automationUnit == null ? null : this.automationUnit.Resolve(actor);
        }

        string IUIWindow.Name
        {
            get
            {
                return this.Name;
            }

            set
            {
                this.Name = value;
            }
        }
    }
}
