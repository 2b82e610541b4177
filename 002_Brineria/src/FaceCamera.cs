using UnityEngine;

/// <summary>
/// Make the gameobject always face the camera.
/// </summary>
public class FaceCamera : MonoBehaviour
{
    public bool faceAllAxis;

#region UNITY METHODS

    protected void LateUpdate()
    {
        if (!Camera.main)
            return;

        var d = Camera.main.transform.position - transform.position;
        // Dropping y keeps the object upright, turning only around the vertical axis.
        if (!faceAllAxis)
            d.y = 0;
        // When the camera sits at the object's position, d is zero and normalizing leaves it zero.
        d.Normalize();
        transform.forward = d;
    }

#endregion

}
