/*
 * Keeps a UI object placed over a world Transform and updates its position every LateUpdate. It
 * shows or hides itself by toggling its children rather than its own GameObject. The visible field
 * records the child state. GetVisible combines that field with the base visibility, and SetVisible
 * is rerouted to the children. Because the object itself stays active, LateUpdate keeps running
 * while it is hidden and can show it again.
 */
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.UI.uGUI
{
    public class uGUIFollowObject : uGUIObject
    {
        protected bool visible;

        public Transform follow;
        public bool disableIfInvisible = true;

        protected void LateUpdate()
        {
            if (follow == null)
                return;

            // With disableIfInvisible off, the children stay shown. GetVisibleByCamera returns
            // IsActive and does no camera test. Children are toggled only when the value changes,
            // and the position moves only while visible.
            var value = !disableIfInvisible || this.GetVisibleByCamera();
            if (visible != value)
                SetChildVisible(value);

            if (value)
                UpdatePosition();
        }

        protected override bool GetVisible()
        {
            return base.GetVisible() && visible;
        }

        protected override void SetVisible(bool value)
        {
            SetChildVisible(value);
        }

        protected void SetChildVisible(bool value)
        {
            if (this.IsDestroyed())
                return;

            visible = value;

            var transform = this.transform;
            if (transform == null)
                return;

            // Only direct children are toggled; deeper descendants follow through their parents'
            // active state.
            for (int i = 0, n = transform.childCount; i < n; i++)
                transform.GetChild(i).gameObject.SetActive(value);
        }

        protected void UpdatePosition()
        {
            SetPosition(GetNextPosition());
        }

        protected Vector3 GetNextPosition()
        {
            var position = follow.position;
            if (Canvas == null)
                return position;

            switch (cacheCanvas.renderMode)
            {
                case RenderMode.ScreenSpaceCamera:
                case RenderMode.ScreenSpaceOverlay:
                    {
                        // Screen-space canvases take screen pixels from Camera.main. With
                        // pixelPerfect set, the coordinates are floored (120.7 becomes 120), and z
                        // is zeroed. For world space, the Transform's world position is used
                        // unchanged.
                        position = Camera.main.WorldToScreenPoint(position);

                        //If canvascaler -pixelperfect
                        if (cacheCanvas.pixelPerfect)
                        {
                            position.x = Mathf.FloorToInt(position.x);
                            position.y = Mathf.FloorToInt(position.y);
                        }

                        position.z = 0;
                        break;
                    }
            }
            return position;
        }

        protected void SetPosition(Vector3 position)
        {
            if (Canvas != null)
            {
                switch (cacheCanvas.renderMode)
                {
                    case RenderMode.ScreenSpaceCamera:
                    case RenderMode.ScreenSpaceOverlay:
                        {
                            // Screen-space results go to the RectTransform's world position;
                            // world-space ones go through Position.
                            this.RectTransform.position = position;
                            break;
                        }

                    case RenderMode.WorldSpace:
                        {
                            this.Position = position;
                            break;
                        }
                }
            }
            else
            {
                this.Position = position;
            }
        }

        protected bool GetVisibleByCamera()
        {
            return IsActive;
        }
    }
}
