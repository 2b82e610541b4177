/*
 * Holds a list of camera colliders, plus helpers that switch every MeshRenderer under this object
 * off or on together.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraCollisionManager : MonoBehaviour
{
    public List<CameraCollider> cameraColliders = new List<CameraCollider>();

    private void Awake()
    {
    }

    private void DisableAll()
    {
        // GetComponentsInChildren also includes renderers on this GameObject itself.
        MeshRenderer[] meshes = gameObject.GetComponentsInChildren<MeshRenderer>();
        foreach ( MeshRenderer mesh in meshes )
        {
            mesh.enabled = false;
        }
    }

    private void EnableAll()
    {
        MeshRenderer[] meshes = gameObject.GetComponentsInChildren<MeshRenderer>();
        foreach ( MeshRenderer mesh in meshes )
        {
            mesh.enabled = true;
        }
    }
}
