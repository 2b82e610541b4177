/*
 * Shows a progress slider and a time-left label for an NPC action, placed over a followed world
 * position and faded by its depth from the main camera. Each LateUpdate first works out a
 * transparency. A null result hides the element, and any other value is applied as Transparency.
 * The element is then moved to the canvas point of the followed position and the progress is
 * refreshed from the executor.
 */
namespace Brineria.Game.UI.uGUI
{
    using Brineria.Game.AI;
    using Brineria.Game.UI.Symbols;
    using Brineria.UI.uGUI;
    using System;
    using System.Linq;
    using BRARIMEX;
    using BRARIMEX.ServiceLocation;
    using BRARIMEX.UI;
    using BRARIMEX.Utility;
    using UnityEngine;
    using Brineria.Motion;
    using Brineria.UI;
    using BRARIMEX.Collections;

    public class uGUICreatureWorkExecution : uGUIElement
    {

        /// <summary>
        /// Depth limits, in world units along the camera's forward axis; outside them
        /// CalculateTransparency returns 1.
        /// </summary>
        public static float minDistance = 8f;

        public static float maxDistance = 200f;

        /// <summary>
        /// Fraction of each limit used as a fade band. With 8, 200 and 0.4 the bands are 8 to 11.2
        /// and 120 to 200.
        /// </summary>
        public static float cameraDistanceTransition = 0.4f;

        public NpcActionExecutor executor;

        public readonly SliderLinks _ = new SliderLinks();

        public readonly LiveValueProxy<Vector3> follow = new LiveValueProxy<Vector3>();


        protected override void OnInitialize()
        {
            base.OnInitialize();

            UILinks.InitLinks(_, gameObject);

            this.RequireComponent<uGUIRectReferenceScale>(x =>
            {
                x.adjustDeltaSize = false;
                x.ScaleType = uGUIRectReferenceScale.Scaling.Physical;
            });

            // Starts at transparency 1, the same value CalculateTransparency returns for its
            // hiding cases.
            Transparency = 1;

            if (_.Slider)
                _.Slider.normalizedValue = 0;
        }

        /// <summary>
        /// Transparency is computed before the base call, and afterwards every visibility motion's
        /// Normalized is set to 1 minus it. For example, 0.25 gives 0.75. A null result leaves the
        /// base animation as it is.
        /// </summary>
        public override void AnimateVisibility(bool setVisible)
        {
            var opacity = CalculateTransparency();
            base.AnimateVisibility(setVisible);
            if (opacity.HasValue)
                visibilityMotions.ForEach(
                    x =>
                    x.Normalized =
                    1 - opacity.Value
                );
        }



        /// <summary>
        /// Returns 1 when there is no main camera, when the UI service forbids this hover type, or
        /// when the intro list contains the active city's scene name. It returns null when nothing
        /// is followed.
        /// </summary>
        protected float? CalculateTransparency()
        {
            if (Camera.main == null)
                return 1;

            var uiService = Services.Get<UIService>();
            bool visible = uiService == null || uiService.CanBeVisible(GameHoverType.CreatureWorkClock);
            if (!visible)
                return 1;

            if (GameService.ActivePlayer.Tutorial.PlayedIntro.Contains(
                    GameService.ActivePlayer.City.Entity.SceneName))
                return 1;

            if (!follow.HasValue)
                return null;

            var camera = Camera.main.transform;
            var position = camera.position;
            var forward = camera.forward;
            var direction = follow.Value - position;
            // Depth is the target offset projected on the camera forward axis. Its sign comes from
            // the screen-space z, so a target behind the camera gets a negative depth and falls
            // under minDistance.
            var projection = Vector3.Project(direction, forward);
            var magnitude = projection.magnitude;
            magnitude *= Mathf.Sign(Camera.main.WorldToScreenPoint(follow.Value).z);

            if (magnitude < minDistance)
                return 1;

            if (magnitude > maxDistance)
                return 1;

            var halfMin = minDistance * (1 + cameraDistanceTransition);
            var halfMax = maxDistance * (1 - cameraDistanceTransition);

            // Fades across the near band. A depth of 9.6 gives (11.2 - 9.6) / (11.2 - 8) = 0.5,
            // reaching 1 at minDistance and 0 at 11.2.
            if (magnitude < halfMin)
                return (halfMin - magnitude) / (halfMin - minDistance);

            // Fades across the far band. A depth of 160 gives (160 - 120) / (200 - 120) = 0.5.
            // Depths between the two bands return 0.
            if (magnitude > halfMax)
                return (magnitude - halfMax) / (maxDistance - halfMax);

            return 0;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            var opacity = CalculateTransparency();
            if (!opacity.HasValue)
                AnimateVisibility(false);
            else
                Transparency = opacity.Value;

            if (follow.HasValue && Canvas != null)
            {
                var position = transform.position;
                var screen = this.WorldToCanvasPosition(follow.Value);
                // Only x and y come from the canvas point; z keeps the element's current depth.
                for (int axis = 0; axis < 2; axis++)
                {
                    position[axis] = screen[axis];
                }
                transform.position = position;
            }

            UpdateProgress();
        }

        protected void UpdateProgress()
        {
            if (executor == null)
                return;

            // Time left is rounded up to whole seconds, so 3.2 s shows as 4.
            var time = (int) Mathf.Ceil(executor.TimeLeft);
            _.Slider.SetValue(executor.Progress);

            _.ValueText.SetText(TextService.Formatters.GetTimeLeft(time, true));
        }
    }
}
