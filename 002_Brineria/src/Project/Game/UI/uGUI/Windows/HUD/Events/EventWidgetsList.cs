/*
 * Hosts the HUD event widgets. Each registered widget's dispatcher is tied to SHOW and HIDE
 * handlers, and the widget is then asked to resolve its state. The handlers toggle the widget's
 * visibility and recount the active widgets. Scrolling is enabled only when more than two are
 * active, and the whole list is deactivated when none is.
 */
namespace Project.Game.UI.uGUI.Windows.HUD.Events
{
    #region

    using global::Brineria;
    using global::Brineria.Game.UI;
    using global::Brineria.Game.UI.Symbols;
    using global::Brineria.MVCS;
    using global::Brineria.UI;
    using global::Brineria.UI.uGUI;
    using global::Project.Game.UI.uGUI.Elements;
    using global::BRARIMEX.Collections;
    using global::UnityEngine.UI;

    #endregion

    public class EventWidgetsList : uGUIElement
    {
        #region Constants and Fields

        /// <summary>
        /// The links are bound to this object's children in OnInitialize.
        /// </summary>
        public readonly Links _ = new Links();

        protected DynamicArray<IEventWidget> widgets = new DynamicArray<IEventWidget>();

        #endregion

        public class Links : UILinksStore
        {
            #region Public Properties

            /// <summary>
            /// Both links resolve components on the same "scroll-rect" object.
            /// </summary>
            public ScrollRectPos ScrollRectPos => this.GetComponentByObject<ScrollRectPos>("scroll-rect");

            public UnityEngine.UI.
                ScrollRect ScrollRect =>
                this.GetComponentByObject<UnityEngine.UI.ScrollRect>("scroll-rect");

            #endregion
        }

        #region Instance Methods

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(@_, gameObject);
        }

        public void RegisterWidget(IEventWidget controller)
        {
            controller.Dispatcher.Tie(EventWidgetEvents.SHOW, ShowWidgetHandler);
            controller.Dispatcher.Tie(EventWidgetEvents.HIDE, HideWidgetHandler);
            widgets.Add(controller);
            // ResolveState runs after the handlers are tied, so a SHOW or HIDE it emits straight
            // away is already handled.
            controller.ResolveState();
        }

        private void ShowWidgetHandler(View widget)
        {
            widget.SetVisible(true);
            // A newly shown widget moves to the first sibling slot.
            widget.gameObject.transform.SetSiblingIndex(0);
            UpdateWidgetLayout();
        }

        private void HideWidgetHandler(View widget)
        {
            widget.SetVisible(false);
            UpdateWidgetLayout();
        }

        private void UpdateWidgetLayout()
        {
            int activeWidgets = 0;
            foreach (IEventWidget widget in widgets)
            {
                // Uses activeSelf, so only the widget's own active flag counts, not whether its
                // parents are active.
                if (widget.GetGameObject().activeSelf)
                {
                    activeWidgets++;
                }
            }
            // For example, two active widgets leave scrolling off, while three turn it on and set
            // the vertical normalized position to 1.
            @_.ScrollRect.enabled = (activeWidgets > 2);
            if (@_.ScrollRect.enabled)
            {
                @_.
                ScrollRectPos.VerticalNormalizedPosition = 1f;
            }
            // With zero active widgets the list object itself is deactivated, and OnEnable
            // recomputes the layout when it is active again.
            gameObject.SetActive(activeWidgets > 0);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateWidgetLayout();
        }

        #endregion
    }
}
