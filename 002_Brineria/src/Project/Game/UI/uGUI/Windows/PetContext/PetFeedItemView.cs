/*
 * Item view for one feed job in the pet context window: it shows the first price resource and how
 * many the player holds, and greys out the item when its conditions fail. Pointer events from the
 * attached listener drive a hint, animations and a two-stage drag. While the drag stays
 * vertical-only, the icon is not moved; once the pointer has moved more than 20 units vertically,
 * the icon moves to the hint layer and follows the pointer freely. PetContextViewEvents announce
 * drag start and end, and ToInitialState restores the icon after a drag, on new data and on
 * release.
 */
using Brineria;
using Brineria.Game;
using Brineria.Game.Jobs;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Elements;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Brineria.MVCS;
using Brineria.Game.UI.uGUI.Controllers;

namespace Project.Game.UI.uGUI.Windows.PetContext
{
    public class PetFeedItemView : ItemRenderer<JobEntity>
    {
        public class Links : ButtonLinks
        {
            public GameObject IconContainer { get { return RequireContainer("icon-container"); } }
            public Animator Animator { get { return GetComponentByObject<Animator>("animator"); } }
            public uGUIMaterialImageEffect SaturationEffect { get { return GetComponentByObject<uGUIMaterialImageEffect>("icon"); } }
            public AlphaModifier AlphaEffect { get { return GetComponentByObject<AlphaModifier>("icon"); } }
        }

        /// <summary>
        /// Named links to child objects; filled from this GameObject in OnInitialize, so they are
        /// only usable after initialization.
        /// </summary>
        public readonly Links _ = new Links();

        /// <summary>
        /// False during the vertical-only first stage of a drag; set true by OnDragOut, and reset
        /// by BeginDrag and ToInitialState.
        /// </summary>
        protected bool freeMove;
        /// <summary>
        /// Distance from the icon's screen position to the pointer at BeginDrag, so the grabbed
        /// point stays under the pointer while dragging.
        /// </summary>
        protected Vector2 pointerOffset;
        protected Vector3 initIconPosition;
        protected Transform initIconParent;

        /// <summary>
        /// Set in SetData from the job's conditions; while false, pointer events still toggle the
        /// hint but never animate or drag.
        /// </summary>
        protected bool isAvailable;

        /// <summary>
        /// Live icon position and image, read by PetFeedingInventory.Assist as the tutorial
        /// finger's start point and ghost sprite.
        /// </summary>
        public ILiveValue<Vector2> iconPositionRef;
        public ILiveValue<Image> iconSpriteRef;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            UILinks.InitLinks(_, gameObject);

            _.Animator.TryInitialize();

            EventListener.Trace += EventTradeHandler;

            iconPositionRef = new FunctionValue<Vector2>(() => { return (Vector2)_.Icon.TryRectTransform().GetScreenPosition(true); });
            iconSpriteRef = new FunctionValue<Image>(() => { return _.Icon; });

            InitDefaultDragValues();
            RegisterHint();
        }

        private void InitDefaultDragValues()
        {
            // Captured once at initialization, so later resets return the icon to its original
            // parent and anchored position.
            initIconPosition = _.Icon.rectTransform.anchoredPosition3D;
            initIconParent = _.Icon.transform.parent;
        }

        private void RegisterHint()
        {
            // The lambda reads Data when evaluated, so the hint follows whatever entity SetData
            // assigns later, not the value at registration.
            var dataRef = LiveValue.Create(() => Data);
            var hintOptions = new HintOptions { yOffset = -1f };

            HintManager.Mono.RegisterHint(this, HintManager.PetContextHint, dataRef, hintOptions);

        }

        private void EventTradeHandler(uGUIEventListener source)
        {
            switch (source.EventType)
            {
                case EventTriggerType.PointerDown:
                    Dispatcher.Emit<HintEvent>(new HintEvent { target = this }, "ShowHint");
                    if (isAvailable)
                    {
                        _.Animator.Play("capture");
                    }
                    break;
                case EventTriggerType.PointerUp:
                    Dispatcher.Emit<HintEvent>(new HintEvent { target = this }, "HideHint");
                    if (isAvailable)
                    {
                        Appear();
                    }
                    break;
            }

            // Runs for every event type, including the PointerDown and PointerUp cases handled
            // above; ProcessDrag only acts on drag events.
            if (isAvailable)
            {
                ProcessDrag(source);
            }
        }

        private void ProcessDrag(uGUIEventListener source)
        {
            RectTransform iconRect = _.Icon.TryRectTransform();
            switch (source.EventType)
            {
                case EventTriggerType.EndDrag:
                    ToInitialState();
                    break;
                case EventTriggerType.Drag:
                    // Icon's current screen position; subtracting it yields the offset still
                    // needed to put the grab point under the pointer.
                    Vector2 initPosition = (Vector2)iconRect.GetScreenPosition(true);
                    Vector2 eventPosition = source.PointerData.position - pointerOffset;
                    Vector2 dragPosition = eventPosition - initPosition;
                    // Vertical-only stage: the icon stays put, and a total vertical movement over
                    // 20 in either direction switches to free movement.
                    if (!freeMove)
                    {
                        dragPosition.x = 0;
                        Vector2 totalDelta = uGUITools.GetTotalDelta(source.PointerData);
                        if (BRARIMEXMath.Abs(totalDelta.y) > 20)
                        {
                            OnDragOut();
                        }
                    }
                    else
                    {
                        // Icon target = pointer minus offset; e.g. pointer (300,200) with offset
                        // (10,5) puts the icon at screen (290,195), then converts that to root
                        // canvas space.
                        Vector3 pos = uGUITools.ScreenToCanvasPosition(uGUITools.GetRootCanvas(iconRect), initPosition + dragPosition);
                        uGUITools.SetPosition(iconRect, pos);
                    }
                    break;
                case EventTriggerType.BeginDrag:
                    pointerOffset = source.PointerData.position - (Vector2)iconRect.GetScreenPosition(true);
                    freeMove = false;
                    break;
            }

        }

        public void ToInitialState()
        {
            // Returns early before OnInitialize because the saved parent and position are not
            // captured yet.
            if (!initialized) return;
            freeMove = false;
            // Re-enables raycasts that OnDragOut turned off, so the icon can receive pointer
            // events again.
            _.Icon.raycastTarget = true;
            RectTransform iconRect = _.Icon.TryRectTransform();

            iconRect.SetParent(initIconParent);
            iconRect.anchoredPosition3D = initIconPosition;
            iconRect.localScale = Vector3.one;

            PetContextViewEvents.ACTIVATE_VIEW_ZONES.Emit(false, Dispatcher);
            // Null entity with false ends the drag for listeners of ENABLE_DRAG.
            PetContextViewEvents.ENABLE_DRAG.Emit(null, false, Dispatcher);
            Dispatcher.Emit<HintEvent>(new HintEvent { target = this }, "HideHint");
        }

        public void OnDragOut()
        {
            RectTransform iconRect = _.Icon.TryRectTransform();
            // Passing true keeps the icon's world position, so it does not jump when moved to the
            // hint layer.
            iconRect.SetParent(WindowService.HintLayer.RectTransform, true);
            PetContextViewEvents.ACTIVATE_VIEW_ZONES.Emit(true, Dispatcher);
            PetContextViewEvents.ENABLE_DRAG.Emit(Data, true, Dispatcher);
            freeMove = true;
            // Turns off raycasts on the icon so it no longer blocks pointer hits on the UI beneath
            // it while it is being dragged.
            _.Icon.raycastTarget = false;
            Dispatcher.Emit<HintEvent>(new HintEvent { target = this }, "HideHint");
        }

        public void Appear()
        {
            _.Animator.Play("open");
        }

        public override void SetData(JobEntity data)
        {
            base.SetData(data);
            ToInitialState();
            
            // Reads only the first price entry, so each job is expected to have at least one.
            GameEntityCount itemInfo = data.price[0];
            GameResources.NextOverrideSprite(_.Icon, itemInfo.entity.AsObject() as IHaveIcon);
            _.Value.SetText(ResourceDataExt.HaveCount(itemInfo.entity).ToString());
            // Unavailable items hide the count and enable the alpha and saturation effects on the
            // icon.
            isAvailable = data.conditionEntities.SatisfyAll(GameService.ActivePlayer);
            _.Value.Activate(isAvailable);
            _.AlphaEffect.TryEnable(!isAvailable);
            _.SaturationEffect.TryEnable(!isAvailable);
        }

        public override void ReleaseResources()
        {
            base.ReleaseResources();
            ToInitialState();
            GameResources.ClearSprite(_.Icon);
            _.Animator.Play("idle");
        }
    }
}
