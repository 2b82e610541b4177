/*
 * Base window that pairs a uGUIWindow with a View component of type TViewClass and an optional
 * WindowAnimator found among its children. On initialize it subscribes to the window's open and
 * close events and resolves its named links. If a "clickout" listener is linked, it becomes the
 * window's Clickout. It then requires the view component, initializes it, and looks up the
 * animator. Opening plays the animator's open state, and hiding a visible window plays its hide
 * state. Closing calls ReleaseResources on the view. Subclasses extend OnOpened and OnClosed.
 */
using UnityEngine;
using BRARIMEX.Utility;
using Brineria.MVCS;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI;
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Controllers
{
    public class UIMediator<TViewClass> : uGUIWindow where TViewClass : View
    {
        protected TViewClass view;
        protected WindowAnimator windowAnimator;
        protected System.Reactive.Disposables.CompositeDisposable disposer = new System.Reactive.Disposables.CompositeDisposable();
        protected UILinksStore windowLinks = new UILinksStore();
        public TViewClass View { get { return view; } }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            Events.AddEvent(uGUIObject.EVENT_OPEN, OpenHandler);
            Events.AddEvent(uGUIObject.EVENT_CLOSE, CloseHandler);

            UILinks.InitLinks(windowLinks, gameObject);
            var clickout = windowLinks.GetComponentByObject<uGUIEventListener>("clickout");
            // Clickout is replaced only when the link exists, so a window without a "clickout"
            // object keeps its current value.
            if(clickout != null) Clickout = clickout;

            view = UnityTools.RequireComponent<TViewClass>(gameObject);
            view.Initialize();
            windowAnimator = gameObject.GetComponentInChildren<WindowAnimator>(); 
        }

        void CloseHandler(uGUIObject obj)
        {
            OnClosed();
        }

        void OpenHandler(uGUIObject element)
        {
            OnOpened();
        }

        protected virtual void OnOpened()
        {
            if (windowAnimator != null)
            {
                windowAnimator.Open();
            }
        }

        public override void AnimateVisibility(bool setVisible)
        {
            base.AnimateVisibility(setVisible);
            
            if (setVisible == false && Visible == true && windowAnimator != null && windowAnimator != null)
            {
                windowAnimator.Hide();
            }
        }

        protected virtual void OnClosed()
        {            
            // Runs on every close event, so a view whose resources are released here must be able
            // to load them again on the next open.
            view.ReleaseResources();
        }
    }
}
