/*
 * Exposes a Transform's position as a live value, read afresh on every Value access in world or
 * local coordinates as chosen by the space field. A missing transform yields Vector3.zero, and
 * HasValue is false.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Brineria.Motion
{
    /// <summary>
    /// Wrapper of transform's position.
    /// </summary>
    [Serializable]
    public class TransformPositionLiveValue : BRARIMEX.ILiveValue<Vector3>, BRARIMEX.ILiveValue
    {
        [SerializeField]
        protected Transform transform;
        /// <summary>
        /// Not serialized. Unless assigned, it holds the enum default, Space.World, so Value
        /// reports the world position.
        /// </summary>
        protected Space space;

        public TransformPositionLiveValue()
        {

        }

        public TransformPositionLiveValue(Transform transform)
        {
            this.transform = transform;
        }

        object BRARIMEX.ILiveValue.Value
        {
            get { return GetPosition(space); }
        }

        public Vector3 Value
        {
            get { return GetPosition(space); }
        }

        public bool IsDynamic
        {
            // The position is read from the transform on each access rather than stored.
            get { return true; }
        }

        public bool HasValue
        {
            get { return transform != null; }
        }

        public Transform Transform
        {
            get { return transform; }
            set { transform = value; }
        }

        public Vector3 GetPosition(Space coordinates)
        {
            if (transform == null)
            {
                return Vector3.zero;
            }
            switch (coordinates)
            {
                case Space.World: return transform.position;
                case Space.Self: return transform.localPosition;
            }
            return Vector3.zero;
        }
    }
}
