using UnityEngine;
namespace Brineria.Components
{
    /// <summary>
    /// Grows the object with its depth from the camera so it looks about the same size on screen.
    /// </summary>
    public class ScaleToCamera : MonoBehaviour
    {
        /// <summary>
        /// Main camera that is looking at this object and used for scaling calculations.
        /// </summary>
        public Camera activeCamera;

        /// <summary>
        /// Used to override the this transform for this component. If you use this property, 'this' will only be used as a placeholder
        /// </summary>
        public Transform target;

        /// <summary>
        /// If true, the minimum and max scale will be used as the constraint for how big / small this object will get
        /// </summary>
        public bool useMinMaxScale;

        /// <summary>
        /// If true, this will update the base scale of this transform.
        /// </summary>
        public bool updateBaseScale;

        /// <summary>
        ///Used as the appearance size of the object when the object is one unit away from the camera
        /// </summary>
        public Vector3 baseScale = Vector3.one;

        /// <summary>
        /// - Used to scale the appearance size of the object. This number represents how larger the object will be when moving one base unit away from the camera.
        /// </summary>
        public float factor = 1f;

        /// <summary>
        /// Minimum size of this object based on a base of 1x
        /// </summary>
        public Vector3 minScale = Vector3.one * .75f;

        /// <summary>
        /// Maximum size of this object based on a base of 1x
        /// </summary>
        public Vector3 maxScale = Vector3.one * 1.25f;

        /// <summary>
        /// If true, this allows the scale to be adjusted on the x axis
        /// </summary>
        public bool axisX = true;

        /// <summary>
        /// If true, this allows the scale to be adjusted on the y axis
        /// </summary>
        public bool axisY = true;

        /// <summary>
        /// If true, this allows the scale to be adjusted on the z axis
        /// </summary>
        public bool axisZ = true;

        protected void LateUpdate()
        {
            var t = target ? target : transform;
            var cam = activeCamera ? activeCamera : Camera.main;

            if (t == null || cam == null) return;

            if (updateBaseScale) { updateBaseScale = false; baseScale = t.localScale; }

            var camTransform = cam.transform;
            var camPosition = camTransform.position;
            var camForward = camTransform.forward;
            var dir = t.position - camPosition;
            // Depth along the camera forward is used rather than straight distance, so moving
            // sideways doesn't change the size.
            var proj = Vector3.Project(dir, camForward);
            var mag = proj.magnitude;
            // With factor 1 at depth 100, scale is 1; at depth 50 it is 0.5.
            var scale = (factor / 100f) * mag;

            var newScale = baseScale;
            if (axisX) newScale.x *= scale;
            if (axisY) newScale.y *= scale;
            if (axisZ) newScale.z *= scale;

            // Limits are relative to baseScale: base 2 with min 0.75 means a floor of 1.5.
            if (useMinMaxScale)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (i == 0 && !axisX) continue;
                    if (i == 1 && !axisY) continue;
                    if (i == 2 && !axisZ) continue;
                    newScale[i] = Mathf.Clamp(newScale[i], baseScale[i] * minScale[i], baseScale[i] * maxScale[i]);
                }
            }

            t.localScale = newScale;
        }
    }
}
