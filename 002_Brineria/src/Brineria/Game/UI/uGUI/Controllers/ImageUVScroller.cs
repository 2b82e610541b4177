/*
 * Scrolls the texture of a RawImage by moving its uvRect offset on every late update while the
 * element is visible, and keeps the rect's width and height. uvOffset accumulates uvAnimationRate
 * times the frame time. For example, the default rate (1, 0) moves x by 1.0 per second.
 */
using UnityEngine;
using UnityEngine.UI;
using Brineria.UI.uGUI;

namespace Brineria.Game.UI.uGUI.Controllers
{
    [RequireComponent(typeof(RawImage))]
    public class ImageUVScroller : uGUIElement
    {
        protected RawImage image;
        public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
        protected Vector2 uvOffset = Vector2.zero;

        protected override void Awake()
        {
            base.Awake();
            image = gameObject.GetComponent<RawImage>();
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (Visible)
            {
                Simulate();
            }
        }

        public void Simulate()
        {
            uvOffset += (uvAnimationRate * Time.deltaTime);
            image.uvRect = new Rect(uvOffset.x, uvOffset.y, image.uvRect.width, image.uvRect.height);
        }
    }
}
