/*
 * Tutorial-style assist that points the player at one building and waits for a tap on it. Starting
 * can make the building blink and open a pulsing finger over it. It then polls each frame until a
 * click finishes the flow, the logic is stopped, or focus is lost outside the primary tutorial. A
 * click can also collect the building's money, and the first focus outside the primary tutorial
 * moves the camera to the building.
 */
namespace Brineria.Game.AI
{
    using System.Collections;
    using UnityEngine;
    using CityBuilder.Buildings.Data;
    using Brineria.Game.UI;
    using Brineria.UI;
    using Brineria.Game.UI.uGUI;
    using Promises;
    using BRARIMEX;

    public class FlowFocusToBuildingAssist : FlowFocusObject
    {
        private readonly bool _collectMoney;
        private readonly bool _showFinger;

        /// <summary>
        /// When false, clicks only re-apply the focus visuals and never finish the flow.
        /// </summary>
        public bool finishOnClick = true;

        private uGUITutorialFinger finger;

        protected bool focused;

        public FlowFocusToBuildingAssist(IPlacingBuilding placing, bool collectMoney, bool showFinger)
            : base(placing.PlayerBuildingEntity)
        {
            _collectMoney = collectMoney;
            _showFinger = showFinger;
        }

        public override string GetName()
        {
            return Names.FlowFocusToBuildingAssist;
        }

        protected override IPromise DoInitialize()
        {
            return TryInitialize()
                .AsPromise()
                .Then(() => PromiseHelpers.StatementCheck(() => !Failed, FailureReason));
        }

        protected IEnumerator TryInitialize()
        {
            yield break;
        }

        protected override void DoStart()
        {
            FlowProcess = ExecuteFlow().AsCancelable();
        }

        IEnumerator ExecuteFlow()
        {
            FlowState = FlowState.Running;

            ShowFinger();

            // Polled once per frame; DoReceiveClick setting Finished or Stop setting LogicStopped
            // ends the loop.
            while (FlowState != FlowState.Finished && !LogicStopped)
            {
                // During the primary tutorial, losing focus does not end the assist; outside it,
                // losing focus does.
                if (!GameService.ActivePlayer.Tutorial.IsPrimaryTutorial() && VisualsStopped)
                    break;
                yield return null;
            }

            // Set again because the loop can also exit through a stop or through lost focus.
            FlowState = FlowState.Finished;

            HideFinger();

            var constructionFocus = placingBuilding.Focuser();
            if (constructionFocus != null) constructionFocus.UpdateUI();
        }

        private void ShowFinger()
        {
            finger = null;
            if (_showFinger)
            {
                placingWrapper.SetBlinking(true);

                finger = uGUIRegistry.Get<uGUITutorialFinger>();
                if (finger != null)
                {
                    // Ownership lets HideFinger close the shared finger only if no other owner has
                    // taken it in the meantime.
                    finger.owner = this;
                    finger.onClick = () => placingBuilding.BuildingIconManager.OnUIClick();
                    // The position is evaluated lazily, so the finger tracks the building as the
                    // camera moves; the offset lowers the point by 7 world units.
                    var p = new FunctionValue<Vector2>(() => GetPositiongOnScreen(-new Vector3(0, 7f, 0)));
                    finger.SetFinger(FingerType.PulseSmall);
                    finger.SetPosition(p);
                    finger.Open();
                }
            }
        }

        private void HideFinger()
        {
            placingWrapper.SetBlinking(false);

            if (finger != null && finger.owner == this)
            {
                finger.Close();
                finger.owner = null;
            }
            finger = null;
        }

        private Vector2 GetPositiongOnScreen(Vector3 offset)
        {
            var attachPoint = Vector3.zero;
            var windowHover = placingBuilding.BuildingIconManager.WindowHover;
            // Prefers the icon manager's hover position, falls back to the hover control's attach
            // point, and uses the world origin if neither is available.
            if (windowHover.HasValue && windowHover.Value.HasValue && windowHover.Value.HasValue)
                attachPoint = windowHover.Value.Value;
            else
            {
                var ap = placingBuilding.BuildingIconManager.hoverControl.AttachPoint;
                // Unity's object bool check, which is false for a missing or destroyed transform.
                if (ap) attachPoint = ap.position;
            }
            return (Vector2)camera.camera.WorldToScreenPoint(attachPoint + offset);
        }

        public override void DoReceiveClick()
        {
            base.DoReceiveClick();

            if (!finishOnClick) return;

            // The polling loop in ExecuteFlow ends on its next frame.
            FlowState = FlowState.Finished;
            placingWrapper.PlayTapEffect();

            if (_collectMoney) placingBuilding.BuildingIconManager.CollectMoney(false);
        }

        protected override void GotFocus(FocusScope scope)
        {
            base.GotFocus(scope);

            var constructionFocus = placingBuilding.Focuser();
            constructionFocus.DefaultFollow();

            // DefaultFollow above runs on every focus, but the one-time camera move is skipped in
            // the primary tutorial and after the first focus.
            if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial()) return;
            if (focused) return;

            focused = true;

            if (constructionFocus.FollowConstruction != null)
                CameraControl.Mono.ViewTo(constructionFocus.FollowConstruction);
            else
                CameraControl.Mono.FocusToConstructionByZone(placingBuilding);
        }
    }
}
