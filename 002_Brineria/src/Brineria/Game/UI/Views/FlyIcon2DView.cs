/*
 * A screen-space fly icon that loads the state's sprite as an override sprite and pins its
 * RectTransform to the state's 3D position. It does so on every render and again every LateUpdate.
 */
using UnityEngine;
using UnityEngine.UI;
using BRARIMEX;
using BRARIMEX.Utility;
using Brineria.ResourceSystem;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.Views;

namespace Brineria.Game.UI.Views
{
    public class FlyIcon2DView : UStateView<FlyIconState, ButtonLinks>
    {
        protected override void OnRender()
        {
            GameResources.NextOverrideSprite(@_.Icon, data.uri);
            UpdatePosition();
        }

        protected void UpdatePosition()
        {
            Vector3 screenPos;

            if (data.position3D.TryGetValue(out screenPos))
            {
                // The world position is converted into the icon canvas's coordinates. Without a 3D
                // position, the icon stays where it is.
                screenPos = uGUITools.WorldToCanvasPosition(@_.Icon.canvas, screenPos);

                uGUITools.SetPosition(RectTransform, screenPos);
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            UpdatePosition();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Renders an empty FlyIconState on destruction.
            this.RenderEmpty<FlyIconState>();
        }
    }
}
