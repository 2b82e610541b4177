/*
 * Places and opens construction context windows. The helpers position a window at the mouse, at a
 * screen point or over a building. They can also open a window once the camera has finished moving
 * to a building, and a routine highlights a building before showing its window. Every positioning
 * helper ends in MoveToPoint, which makes the window visible and, when the window is an
 * ITransform, sets its position. Each returns the window so calls can be chained.
 */
using System.Collections;
using Brineria.Game.UI;
using Brineria.LiveValues;
using Brineria.UI;
using Promises;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Unity.Engine;
using UnityEngine;

namespace Brineria.Game
{
    public static class ContractWindowExtensions
    {
        /// <summary>
        /// Rectangle starting at 0.15 on both axes, 0.7 wide and 0.7 high, so it ends at 0.85.
        /// </summary>
        public static readonly ScreenView UIView = new ScreenView(new Rect(0.15f, 0.15f, 0.7f, 0.7f));
        public static FocusBuildingRoutine focusRoutine = null;

        public static IConstructionContextWindow MoveToMouse(this IConstructionContextWindow window)
        {
            // Input.mousePosition is a Vector3 in screen pixels; its z is dropped when it is
            // passed as a Vector2.
            var mouse = Input.mousePosition;
            return window.MoveToPoint(mouse);
        }

        public static IConstructionContextWindow MoveToConstruction(this IConstructionContextWindow window, PlayerBuilding construction)
        {
            return window.MoveToConstruction(BuildService.FindObject(construction));
        }

        public static IConstructionContextWindow MoveToConstruction(this IConstructionContextWindow window, CityBuilder.Buildings.Data.IPlacingBuilding construction)
        {
            // The window follows the icon's attach point, while its position below comes from the
            // building's center point; the two points can differ.
            window.Data.Follow.UseLiveAs<TransformLiveValue>().UsePosition(construction.BuildingIconManager.attachPoint);

            var from = construction.BuildingMovementResult.CenterPoint;
            // WorldToScreenPoint returns pixel coordinates with depth in z, which MoveToPoint
            // drops.
            var screenPoint = Camera.main.WorldToScreenPoint(from);
            return window.MoveToPoint(screenPoint);
        }

        public static IConstructionContextWindow MoveToPoint(this IConstructionContextWindow window, Vector2 point)
        {
            // Null passes through, so chained calls on a missing window do nothing.
            if(window == null)
                return null;

            var transform = window as ITransform;
            // Visibility is set even when the window has no transform to move.
            window.Visible = true;
            if(transform != null)
                transform.Position = point;
            return window;
        }

        public static IConstructionContextWindow OpenWindowAfterFocus(this IConstructionContextWindow window, PlayerBuilding construction)
        {
            // When the camera call returns false, the window is returned without being opened.
            if(!CameraService.MoveToConstruction(construction, true))
                return window;

            // Opening waits for the camera motion to finish, so the window appears at the settled
            // view.
            var promise = CameraControl.Mono.WaitForMotionComplete().AsPromise();
            promise.Done(() => window.Open(true));
            return window;
        }

        public class FocusBuildingRoutine : RoutineWork
        {
            public IConstructionContextWindow window;
            public PlayerBuilding construction;

            public override IEnumerator CreateWork()
            {
                if(construction != null)
                {
                    // The 0.75-second pause happens only when a blink actually started.
                    if(HighlightService.Blink(construction))
                        yield return new WaitForSeconds(0.75f);

                    // A contract whose time has run out ends the routine without showing the
                    // window.
                    if(construction.HasContract() && construction.Contract.TimeLeft <= 0)
                        yield break;
                }

                // The window is set up only if no other visible window shares its type; otherwise
                // nothing is shown.
                window.WhenExclusive(x =>
                {
                    x.Data.SetConstruction(construction);
                    if(construction != null)
                        x.MoveToConstruction(construction);
                    else
                        x.Visible = true;
                    x.Focus();
                });
            }
        }
    }
}
