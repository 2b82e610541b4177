using UnityEngine;
namespace Brineria.Components
{
    public class FaceToCamera : MonoBehaviour
    {
        /// <summary>
        /// Used when building vector to face camera. This determines the axis that will 
        /// face the camera.
        /// </summary>
        public enum Axis { Up, Down, Left, Right, Forward, Back }

        /// <summary>
        /// Reference to the camera we are using to make the object face
        /// </summary>
        public Camera faceCamera;

        public Transform target;

        /// <summary>
        /// Face away from the camera
        /// </summary>
        public bool reverseFace = false;

        /// <summary>
        /// If true, this forces the object to fully face the camera
        /// </summary>
        public bool exactToCamera = false;

        /// <summary>
        /// Axis used when building vector to face camera
        /// </summary>
        public Axis axis = Axis.Up;

        protected void OnEnable() { }
        protected void OnDisable() { }

        protected void LateUpdate()
        {
            // Falls back to this transform and the main camera, and does nothing if there is no
            // camera.
            var t = target ? target : transform;
            var cam = faceCamera ? faceCamera : Camera.main;

            if (cam == null || t == null) return;

            // Exact mode aims at the camera position, so each object turns a little differently
            // across the view. The other mode copies the camera orientation so all stay parallel.
            if (exactToCamera)
            {
                t.LookAt(cam.transform, cam.transform.up);
                if (reverseFace) t.Rotate(new Vector3(0, 180f), Space.Self);
            }
            else
            {
                var vup = cam.transform.rotation * GetAxis(axis);
                // A point one unit along the camera's back direction, so the object's forward
                // points back toward the camera plane.
                var dest = t.position + (cam.transform.rotation * (reverseFace ? Vector3.forward : Vector3.back));
                t.LookAt(dest, vup);
            }
        }

        public static Vector3 GetAxis(FaceToCamera.Axis axis)
        {
            switch (axis)
            {
                case FaceToCamera.Axis.Down: return Vector3.down;
                case FaceToCamera.Axis.Forward: return Vector3.forward;
                case FaceToCamera.Axis.Back: return Vector3.back;
                case FaceToCamera.Axis.Left: return Vector3.left;
                case FaceToCamera.Axis.Right: return Vector3.right;
                default: return Vector3.up;
            }
        }

    }
}
