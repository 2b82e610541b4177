/*
 * Turns target to face the camera with its pitch removed; the fallbacks to its own transform and
 * the main camera are resolved once in Start.
 */
using UnityEngine;

public class RotateToCamera : MonoBehaviour
{
    
    public Transform target;
    public Camera camera;
    
    private void Start()
    {
        if (target == null)
        {
            target = GetComponent<Transform>();
        }
        if (camera == null)
        {
            camera = UnityEngine.Camera.main;
        }
    }
    
    private void LateUpdate()
    {
        var lookRotation = Quaternion.LookRotation(camera.transform.position - target.position);
        var temp = lookRotation.eulerAngles;
        // Zeroing the x angle keeps the object upright while it faces the camera.
        temp.x = 0f;
        target.rotation = Quaternion.Euler(temp);
    }
}
