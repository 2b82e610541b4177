/*
 * Applies an alpha override to an Image or a CanvasGroup while the component is enabled, and
 * writes defaultAlpha back when it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using BRARIMEX.Utility;

namespace Project.Game.UI.uGUI.Elements
{
    public class AlphaModifier: MonoBehaviour
    {
        public Image targetImage;
        public CanvasGroup targetCanvas;
        [Range(0f, 1f)]
        public float overrideAlpha;

        protected float defaultAlpha;

        protected void Awake()
        {
            // With no target assigned, an Image on the same object is preferred and its current
            // alpha is kept as defaultAlpha; failing that, a CanvasGroup is required.
            if (targetImage == null && targetCanvas == null)
            {
                targetImage = gameObject.GetComponent<Image>();
                if (targetImage!=null)
                {
                    defaultAlpha = targetImage.color.a;
                    return;
                }
            }

            if (targetCanvas == null)
            {
                targetCanvas = gameObject.RequireComponent<CanvasGroup>();
            }
        }

        /// <summary>
        /// An Image target takes precedence over a CanvasGroup when both are set.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            if (targetImage != null)
            {
                targetImage.SetAlpha(alpha);
            }
            else if (targetCanvas != null)
            {
                targetCanvas.alpha = alpha;
            }
        }

        protected void OnEnable()
        {
            SetAlpha(overrideAlpha);
        }

        protected void OnDisable()
        {
            SetAlpha(defaultAlpha);
        }
    }
}
