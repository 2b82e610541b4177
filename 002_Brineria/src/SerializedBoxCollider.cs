/*
 * Copies a BoxCollider's trigger flag, center and size into plain serializable fields, and writes
 * those three values back onto a collider through SetValues.
 */
using System;
using UnityEngine;

[Serializable]
public class SerializedBoxCollider
{
    public bool isTrigger;
    public Vector3 center;
    public Vector3 size;

    public SerializedBoxCollider() { }

    public SerializedBoxCollider(BoxCollider collider)
    {
        isTrigger = collider.isTrigger;
        center = collider.center;
        size = collider.size;
    }

    public void SetValues(ref BoxCollider collider)
    {
        collider.isTrigger = this.isTrigger;
        collider.center = this.center;
        collider.size = this.size;
    }
}
