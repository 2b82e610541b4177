/*
 * Exposes a serialized Canvas through the ICanvas members, forwarding reads and writes to it.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class CanvasProxy: MonoBehaviour, ICanvas
    {
        // Serialized

        [SerializeField]
        protected Canvas canvas;


        //

        public float scaleFactor
        {
            // With no canvas assigned, reads give 1 and writes are ignored; the other members use
            // the canvas without this check.
            get { return this.canvas != null ? this.canvas.scaleFactor : 1f; }

            set
            {
                if (this.canvas != null) this.canvas.scaleFactor = value;
            }
        }

        public Camera worldCamera
        {
            get { return this.canvas.worldCamera; }

            set { this.canvas.worldCamera = value; }
        }

        public RenderMode renderMode
        {
            get { return this.canvas.renderMode; }

            set { this.canvas.renderMode = value; }
        }

        public Rect pixelRect
        {
            get { return this.canvas.pixelRect; }
        }
    }
}
