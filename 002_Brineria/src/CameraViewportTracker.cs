/*
 * Resizes a box collider each frame to the camera's viewport extent at the near clip plane.
 */
using UnityEngine;
using BRARIMEX.Utility;

public class CameraViewportTracker : MonoBehaviour
{
    public BoxCollider      boxCollider;
    public Camera           gameCamera;
    public float boxColliderSizeEpsilon = 0.1f;
    public float fovCoefficient = 1f;

    private void Update()
    {
        if(boxCollider != null)
        {
            // Without an active flow, 40% is cut from each edge, leaving the middle 20% of the
            // viewport in each direction. With an active flow, the whole viewport is used.
            float viewportCoefficient = Brineria.Game.GameTickets.HasActiveFlow.HasActive() ? 0f : 0.4f;
                
            Vector3	viewPortPoint1 = gameCamera.ViewportToWorldPoint(new Vector3(viewportCoefficient, viewportCoefficient, gameCamera.nearClipPlane));
            Vector3	viewPortPoint2 = gameCamera.ViewportToWorldPoint(new Vector3(1f - viewportCoefficient, viewportCoefficient, gameCamera.nearClipPlane));
            Vector3	viewPortPoint3 = gameCamera.ViewportToWorldPoint(new Vector3(viewportCoefficient, 1f - viewportCoefficient, gameCamera.nearClipPlane));
                
            // Width comes from the bottom-left and bottom-right corners, and height from the
            // bottom-left and top-left corners, each scaled by fovCoefficient.
            float   width	= Vector3.Distance(viewPortPoint2, viewPortPoint1) * fovCoefficient;
            float   height	= Vector3.Distance(viewPortPoint1, viewPortPoint3) * fovCoefficient;

            Vector3 targetSize = new Vector3(width, height, 1f);

            // The size is compared as a vector distance, so small jitter below the epsilon does
            // not rewrite the collider.
            if(Vector3.Distance(targetSize, boxCollider.size) > boxColliderSizeEpsilon)
                boxCollider.size = targetSize;
        }
    }
}
