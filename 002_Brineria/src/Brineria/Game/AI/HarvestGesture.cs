/*
 * Plays a looping tutorial finger that taps a start point and then glides across a list of screen
 * positions, usually building icons. Each point is a live value read again whenever it is used, so
 * the path follows the camera. Start sets up the points and the shared finger and launches the
 * ShowFinger coroutine; Stop, also reached through Dispose, cancels it and releases the finger.
 */
using DG.Tweening;
using Brineria.Game.UI.uGUI;
using Brineria.UI;
using Promises;
using System;
using System.Collections;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.Game.AI
{
    public class HarvestGesture : IDisposable
    {
        protected ILiveValue<Vector3> startPos;
        protected DynamicArray<ILiveValue<Vector3>> points;
        protected ICancelablePromise flow;
        protected uGUITutorialFinger finger;

        public IPromise Start(DynamicArray<PlayerBuilding> allBuildings, ILiveValue<Vector3> start = null, Image asset = null)
        {
            // Both pooled arrays are released when these using blocks end; the other Start
            // overload copies the points into its own array, so the copy outlives them.
            using (var arrayDyn = DynamicArray<ILiveValue<Vector3>>.Get())
            {
                using (var sortBuildingArray = DynamicArray<PlayerBuilding>.Get())
                {
                    sortBuildingArray.AddRange(allBuildings);
                    // Sorting by the top-left comparer makes the finger visit the buildings in a
                    // fixed screen order rather than in the caller's order.
                    sortBuildingArray.Sort(CityBuilder.Buildings.Data.TopLeftPlayerBuildingComparer.Default);

                    foreach (var building in sortBuildingArray)
                    {
                         arrayDyn.Add(CreateBuildingLiveValue(building));
                    }

                }
             return Start(arrayDyn, start, asset);
            }

        }

        private ILiveValue<Vector3> CreateBuildingLiveValue(PlayerBuilding building)
        {
             // The point is the icon attach position moved 5 world units down, projected to screen
             // space each time Value is read.
             return LiveValue.Create(()=> CameraControl.Mono.camera.WorldToScreenPoint(building.GetPlacingBuilding().BuildingIconManager.hoverControl.AttachPoint.position - new Vector3(0,5,0)));
        }

        public IPromise Start(DynamicArray<ILiveValue<Vector3>> data, ILiveValue<Vector3> start = null, Image asset = null)
        {
            startPos = start;
            points = new DynamicArray<ILiveValue<Vector3>>(data);
            if (startPos != null)
            {
                // The start point becomes index 0, so the tap-and-click step plays there; without
                // it, the first building takes index 0 and gets only the fade-in.
                points.Insert(0, startPos);
            }

            // At least two points are needed for a move, so one building and no start, or nothing
            // at all, rejects.
            if (points.size <= 1)
                return Defer.Reject();

            finger = uGUIRegistry.Get<uGUITutorialFinger>();

            if (finger == null)
                return Defer.Reject();

            // The finger is shared through the registry, so ownership is recorded and Stop closes
            // it only while this gesture still owns it.
            finger.owner = this;

            finger.SetRotation(0f);
            finger.SetFinger(FingerType.Tap);
            finger.SetupGhostResource(asset);
            finger.Open();
            finger.timeline.Stop();
            // A transparency of 1 hides the finger; the first step fades it to 0.
            finger.Transparency = 1f;

            return flow = PromiseHelpers.AsCancelable(ShowFinger());
        }

        private IEnumerator ShowFinger()
        {
            int pos = 0;
            while (finger != null)
            {
                var point = points[pos].Value;
                if (pos == 0)
                {
                    // Create press event and pause.
                    finger.SetFinger(FingerType.Tap);
                    finger.SetScreenPosition(point);

                    var tween = TweenFingerTransparency(0, 0.5f);
                    while (tween.IsActive())
                    {
                        // The position is read again on every frame of the fade, because the live
                        // point moves with the camera.
                        finger.SetScreenPosition(points[pos].Value);
                        yield return null;
                    }

                    if (startPos != null)
                    {
                        // Animate "click" if it is an actual start point
                        finger.SetFinger(FingerType.Tap);
                        yield return new WaitForSeconds(0.1f);
                        finger.SetFinger(FingerType.Pointer);
                        yield return new WaitForSeconds(0.4f);
                    }
                }
                else
                {
                    // Fade out on last point then start again from the first point.
                    if (pos == points.size - 1)
                    {
                        // The 0.8 second fade starts together with the 0.5 second glide and is not
                        // awaited, so the finger is still fading as it arrives.
                        TweenFingerTransparency(1, 0.8f);
                    }

                    // The target is read once before the move, so a point that shifts during the
                    // 0.5 second glide is reached at its old position.
                    yield return DOTween.To(()=>finger.GetScreenPosition(), (val)=>finger.SetScreenPosition(val), point, 0.5f).SetEase(Ease.Linear).WaitForCompletion();
                }

                pos++;
                if (pos >= points.size)
                {
                    // Example with a start point and two buildings: fade and click about 1.0 s,
                    // two glides of 0.5 s, then this 1.8 s pause, and the loop restarts at index
                    // 0.
                    yield return new WaitForSeconds(1.8f);
                    pos = 0;
                }
            }

            // Reached only after the finger has been cleared, which ends the loop.
            Stop();
        }



        private Tweener TweenFingerTransparency(float transparency, float duration = 0.5f)
        {
            return DOTween.To(() => finger.Transparency, val => finger.Transparency = val, transparency, duration);
        }

        public void Stop()
        {
            flow.TryCancel();
            flow = null;
            points = null;
            if (finger != null && this.Equals(finger.owner))
            {
                finger.Close();
                finger = null;
            }

            startPos = null;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
