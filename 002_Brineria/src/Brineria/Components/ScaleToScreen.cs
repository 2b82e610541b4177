/*
 * In LateUpdate, scales a RectTransform uniformly so its on-screen size fits within relative
 * ranges: hx gives the minimum and maximum width, vx the height. It measures the projected corners
 * at unit scale through an auxiliary camera matrix re-aimed at the rect, then applies FitScale. It
 * then measures again with a fresh matrix and multiplies in a second correction.
 */
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;
using UnityMatrix = BRARIMEX.UnityCameraMatrix;
namespace Brineria.Components
{
    public class ScaleToScreen : MonoBehaviour
    {
        /// <summary>
        /// A shared scratch buffer, overwritten by every GetWorldCorners call.
        /// </summary>
        static readonly Vector3[] fourCornersArray = new Vector3[4];

        public Camera camera;
        public RectTransform rectTransform;
        [MinMaxRange(0,1)]
        public Vector2 vx = new Vector2(0.1f, 0.9f);
        [MinMaxRange(0,1)]
        public Vector2 hx = new Vector2(0.1f, 0.9f);

        protected void LateUpdate()
        {
            if (camera == null) camera = Camera.main;

            if (rectTransform == null) rectTransform = transform as RectTransform;

            if (rectTransform == null || camera == null) return;

            var min = new Vector2(hx.x, vx.x);
            var max = new Vector2(hx.y, vx.y);
            // Resetting to unit scale makes the first measurement independent of last frame's
            // scale.
            rectTransform.localScale = new Vector3(1, 1, 1);

            rectTransform.GetWorldCorners(fourCornersArray);

            var aux = CameraTools.GetAuxMatrix(camera);
            var projection = aux.GetProjection(fourCornersArray);
            var center = aux.GetCenter(projection.GetView(true), projection.z, CoordinateType.Relative);
            var distance = Vector3.Project(center - camera.transform.position, camera.transform.forward).magnitude;

            aux.LookAt(center, -rectTransform.forward, distance);
            aux.Recalculate(ref projection, fourCornersArray);

            var size = projection.GetSize(1, 1);
            var scale = FitScale(size, min, max);
            rectTransform.localScale = new Vector3(scale, scale, scale);
                       
            aux = CameraTools.GetAuxMatrix(camera);
            rectTransform.GetWorldCorners(fourCornersArray);
            aux.Recalculate(ref projection, fourCornersArray);

            size = projection.GetSize(1, 1);
            scale = FitScale(size, min, max);
            rectTransform.localScale *= scale;

        }

        protected float FitScale(Vector2 size, Vector2 min, Vector2 max)
        {
            var scale = 1.0f;
            var vec = size;

            // Growing comes first and shrinking second, so max wins on a conflict. Size (0.05,
            // 0.2) with min 0.1 scales by 2, and size (1.8, 0.5) with max 0.9 scales by 0.5;
            // zero-size axes are skipped.
            for (int i = 0; i < 2; i++)
            {
                if (size[i] == 0) continue;

                if (size[i] < min[i])
                {
                    scale *= min[i] / size[i];
                    size = vec * scale;
                }
            }

            for (int i = 0; i < 2; i++)
            {
                if (size[i] == 0) continue;

                if (size[i] > max[i])
                {
                    scale *= max[i] / size[i];
                    size = vec * scale;
                }
            }


            return scale;
        }
    }
}
