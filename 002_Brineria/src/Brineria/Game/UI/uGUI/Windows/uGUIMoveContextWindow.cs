/*
 * Drives a context window that hovers over a building being placed, with rotate, reject, confirm
 * and destroy buttons whose clicks are forwarded to the view data as named commands. Each
 * LateUpdate, unless the window is frozen, refreshes button states from CanExecuteAction. It then
 * recomputes the building's world bounds from its icon manager, or else from its wrapper's
 * collider bounds, and projects them to screen to move and optionally resize the view zone with
 * smoothing. The notVisibleHud ticket is set active on enable and on gaining focus, and cleared on
 * disable and on the close event. Losing focus runs onFocusLosted and closes the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

// BRARIMEX
using BRARIMEX;
using BRARIMEX.Utility;
using BRARIMEX.Collections;

// Tickets

// Moana
using Brineria.UI;
using Brineria.UI.uGUI;

using Brineria.Motion;
using Brineria.Game.UI;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;

using CityBuilder.Managers;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Buildings.Data;

using Brineria.Automation;

namespace Brineria.Game.UI.uGUI.Windows
{
    public class uGUIMoveContextWindow : uGUIWindow
    {
        /// <summary>
        /// Command keys shared by the click handlers and by the per-frame CanExecuteAction checks,
        /// so each button executes and is styled by the same key.
        /// </summary>
        public readonly static NameKey32 DESTROY_COMMAND = (NameKey32)"DESTROY";
        public readonly static NameKey32 ROTATE_COMMAND = (NameKey32)"ROTATE";
        public readonly static NameKey32 REJECT_COMMAND = (NameKey32)"REJECT";
        public readonly static NameKey32 CONFIRM_COMMAND = (NameKey32)"CONFIRM";

        /// <summary>
        /// Smoothing time passed to both SmoothDamp calls in UpdateViewZone.
        /// </summary>
        private const float smoothTime = 0.05f;

        /// <summary>
        /// Lazy handle on the NotVisibleHUD ticket, whose IsActive flag this window toggles as it
        /// opens, gains focus, closes and is disabled.
        /// </summary>
        protected Tickets.Ticket.Lazy notVisibleHud = GameTickets.NotVisibleHUD.GetLazy();

        /// <summary>
        /// Screen rect and world bounds of the building, rebuilt by UpdateConstructionRect each
        /// unfrozen frame and read by UpdateViewZone.
        /// </summary>
        protected Rect constructionRect;
        protected Bounds constructionBounds;
        /// <summary>
        /// SmoothDamp velocities carried between frames; zeroed whenever the zone is snapped, so
        /// the next animated update starts from rest.
        /// </summary>
        protected Vector2 sizeVelocity = Vector2.zero;
        protected Vector2 positionVelocity = Vector2.zero;

        public bool resizeByBounds = false;
        /// <summary>
        /// Per-axis cap on the zone size as a fraction of ScreenWatch.size: with a size of
        /// 1920x1080, 0.4 gives a limit of 768x432.
        /// </summary>
        public Vector2 maxZoneSize = new Vector2(0.4f, 0.4f);

        /// <summary>
        /// Invoked from OnLostFocus before Close is called; may be null.
        /// </summary>
        public Action onFocusLosted;

        public readonly Links _ = new Links();

        /// <summary>
        /// UpdateConstructionRect treats a null result as nothing to frame.
        /// </summary>
        public Brineria.Game.UI.Data.ConstructionContextData Data
        {
            get { return GetLazyViewDataAs<ConstructionContextData>(); }
        }

        protected override void OnInitialize()
        {
            // Binds the link store before base initialization runs and before the buttons below
            // are resolved.
            _.InitLinks(gameObject);

            base.OnInitialize();

            // The handler does not check CanExecuteAction itself; whether a command runs is left
            // to TryExecuteAction.
            _.Rotate.Events.TrySubscribe(EventTriggerType.PointerClick, (x) 
                => viewData.TryExecuteAction(ROTATE_COMMAND));

            _.Reject.Events.TrySubscribe(EventTriggerType.PointerClick, (x) 
                => viewData.TryExecuteAction(REJECT_COMMAND));

            _.Confirm.Events.TrySubscribe(EventTriggerType.PointerClick, (x) 
                => viewData.TryExecuteAction(CONFIRM_COMMAND));

            _.Destroy.Events.TrySubscribe(EventTriggerType.PointerClick, (x) 
                => viewData.TryExecuteAction(DESTROY_COMMAND));

            Events.AddEvent(EVENT_CLOSE, (evt) => {
                notVisibleHud.IsActive = false;
            });
        }

        /// <summary>
        /// Rotate, reject and confirm are greyed when their command can't run, while destroy is
        /// hidden entirely.
        /// </summary>
        void UpdateDynamicValues()
        {
            _.Rotate.Style.SetState(viewData.CanExecuteAction(ROTATE_COMMAND) ? ColorState.NORMAL : ColorState.DISABLED);
            _.Reject.Style.SetState(viewData.CanExecuteAction(REJECT_COMMAND) ? ColorState.NORMAL : ColorState.DISABLED);
            _.Confirm.Style.SetState(viewData.CanExecuteAction(CONFIRM_COMMAND) ? ColorState.NORMAL : ColorState.DISABLED);
            _.Destroy.GameObject.SetActive(viewData.CanExecuteAction(DESTROY_COMMAND));
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Snaps the zone without animation and clears the velocities; on the first enable the
            // bounds are still empty, so this returns without moving anything.
            UpdateViewZone(false);

            // During the primary tutorial the confirm button's color motion keeps running;
            // otherwise it is stopped and rewound to its start.
            if(GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
            {
                _.Confirm.ColorMotion.Continue();
            }
            else
            {
                _.Confirm.ColorMotion.Stop();
                _.Confirm.ColorMotion.AdvanceTo(0f);
            }

            notVisibleHud.IsActive = true;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            notVisibleHud.IsActive = false;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // A frozen window keeps its last button states and zone placement.
            if(Frozen)
                return;

            UpdateDynamicValues();
            UpdateConstructionRect();
            UpdateViewZone(true);
        }

        /// <summary>
        /// Bounds and rect are reset first, so any early return leaves point bounds and
        /// UpdateViewZone leaves the zone in place. The icon manager's camera bounds take
        /// precedence; collider bounds of the wrapper's root are the fallback.
        /// </summary>
        void UpdateConstructionRect()
        {
            constructionBounds = new Bounds();
            constructionRect = new Rect(0.5f, 0.5f, 0f, 0f).Normalize(ScreenWatch.size);

            ConstructionContextData data = Data;

            if(data == null)
                return;

            IPlacingBuilding placingBuilding = data.ConstructionObject;

            if(placingBuilding == null)
                return;

            UIBuildingControl iconManager = placingBuilding.BuildingIconManager;

            if(iconManager != null)
            {
                iconManager.GetBoundsForCamera(out constructionBounds);
            }
            else
            {
                PlacingWrapper wrapper = placingBuilding.PlacingWrapper;

                if(wrapper != null)
                {
                    GameObject root = wrapper.RootGameObject;
                    Transform rootTransform = root.TryTransform();

                    if(rootTransform != null)
                        constructionBounds = rootTransform.GetColliderBounds(false, true);
                }
            }
        }

        void UpdateViewZone(bool animate)
        {
            RectTransform viewZone = _.ViewZone;

            // Bounds collapsed to a point, such as the default left by UpdateConstructionRect,
            // give nothing to frame.
            if(constructionBounds.IsPoint(0.000001f))
                return;

            Canvas c = Canvas;
            Camera cam = Camera.main;

            // Projects the world bounds through the main camera; the sizing and positioning below
            // work in screen pixels.
            constructionRect = cam.WorldToScreenRect(constructionBounds);

            if(resizeByBounds)
            {
                // Target size is the screen rect clamped per axis to the limit: a 1000x300 rect
                // against a 768x432 limit gives 768x300.
                Vector2 size = viewZone.GetSize();
                Vector2 maxSize = constructionRect.size;
                Vector2 limit = maxZoneSize;
                limit.Scale(ScreenWatch.size);

                maxSize.x = BRARIMEXMath.Min(maxSize.x, limit.x);
                maxSize.y = BRARIMEXMath.Min(maxSize.y, limit.y);

                if(animate)
                    maxSize = BRARIMEXMath.SmoothDamp(size, maxSize, ref sizeVelocity, smoothTime, float.PositiveInfinity);
                else
                    sizeVelocity = Vector2.zero;

                viewZone.SetSize(maxSize);
            }

            // The canvas position is converted to screen space so it can be damped toward the rect
            // centre in the same units, then converted back before it is applied.
            Vector3 pos = viewZone.GetPosition();
            pos = uGUITools.CanvasToScreenPosition(c, pos);

            Vector2 newPos = constructionRect.center;

            if(animate)
                newPos = BRARIMEXMath.SmoothDamp(pos, newPos, ref positionVelocity, smoothTime, float.PositiveInfinity);
            else
                positionVelocity = Vector2.zero;

            newPos = uGUITools.ScreenToCanvasPosition(c, newPos);
            viewZone.SetPosition(newPos);
        }

        /// <summary>
        /// Automation completes this window by clicking the confirm button.
        /// </summary>
        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
        {
            return windowUnit.concreteButtonClick.UseButton(_.Confirm.GameObject);
        }

        /// <summary>
        /// Regaining focus reopens the window and sets the ticket again.
        /// </summary>
        protected override void OnGotFocus(FocusScope scope)
        {
            base.OnGotFocus(scope);
            this.Open();
            notVisibleHud.IsActive = true;
        }

        protected override void OnLostFocus(FocusScope scope)
        {
            base.OnLostFocus(scope);

            if(onFocusLosted != null)
                onFocusLosted();

            this.Close();
        }

        /// <summary>
        /// Named child lookups for the window; VIEW-ZONE is read as a RectTransform and each button
        /// through RequireLinks.
        /// </summary>
        public class Links : UILinksStore
        {
            public RectTransform ViewZone
            {
                get { return UnityTools.TryRectTransform(this["VIEW-ZONE"]); }
            }

            public AnimatedButton Confirm
            {
                get { return RequireLinks<AnimatedButton>("CONFIRM-BTN"); }
            }

            public AnimatedButton Destroy
            {
                get { return RequireLinks<AnimatedButton>("DESTROY-BTN"); }
            }

            public AnimatedButton Rotate
            {
                get { return RequireLinks<AnimatedButton>("ROTATE-BTN"); }
            }

            public AnimatedButton Reject
            {
                get { return RequireLinks<AnimatedButton>("REJECT-BTN"); }
            }

            /// <summary>
            /// All four buttons require color burn and image effects; only confirm also requires
            /// color blink.
            /// </summary>
            public override void Initialize()
            {
                base.Initialize();

                Confirm.RequireColorBurn = true;
                Confirm.RequireImageEffect = true;
                Confirm.RequireColorBlink = true;

                Destroy.RequireColorBurn = true;
                Destroy.RequireImageEffect = true;

                Rotate.RequireColorBurn = true;
                Rotate.RequireImageEffect = true;

                Reject.RequireColorBurn = true;
                Reject.RequireImageEffect = true;
            }
        }


    }

}
