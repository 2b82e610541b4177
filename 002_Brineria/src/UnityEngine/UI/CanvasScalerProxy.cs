/*
 * Exposes a serialized CanvasScaler's scale factor through ICanvasScaler; with none assigned,
 * reads give 1 and writes do nothing.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class CanvasScalerProxy: MonoBehaviour, ICanvasScaler
    {
        // Serialized

        [SerializeField]
        protected CanvasScaler canvasScaler;


        //

        public float scaleFactor
        {
            get { return this.canvasScaler != null ? this.canvasScaler.scaleFactor : 1f; }

            set
            {
                if (this.canvasScaler != null) this.canvasScaler.scaleFactor = value;
            }
        }
    }
}
