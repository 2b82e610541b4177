/*
 * Exposes a transform's world position as a live value, read afresh on each access, under several
 * value interfaces. Without a transform, or with property None, the Vector3? and untyped views
 * give null and the Vector3 view gives a zero vector. The Transform view returns the transform
 * whatever the property is.
 */
using UnityEngine;
using BRARIMEX;

namespace Brineria.LiveValues
{
	[System.Serializable]
	public class TransformLiveValue : ILiveValue<Vector3?>, ILiveValue<Vector3>, ILiveValue, ILiveValue<Transform>
	{
		public enum PropertyName
		{
			None,
			Position
		}

		[SerializeField] protected Transform transform;
		[SerializeField] protected PropertyName property;

		public TransformLiveValue()
		{
		}

		public TransformLiveValue(Transform transform, PropertyName property)
		{
			this.transform = transform;
			this.property = property;
		}

		object ILiveValue.Value
		{
			get { return GetVector3(property); }
		}

		Vector3 ILiveValue<Vector3>.Value
		{
			get
			{
				Vector3? vector = GetVector3(property);
				return vector == null ? new Vector3() : (Vector3)vector;
			}
		}

		Vector3? ILiveValue<Vector3?>.Value
		{
			get
			{
				return GetVector3(property);
			}
		}

		Transform ILiveValue<Transform>.Value
		{
			get
			{
				return transform;
			}
		}

		public bool IsDynamic
		{
			get
			{
				return true;
			}
		}

		public bool HasValue
		{
			get
			{
				// Only checks for a transform; with property None, HasValue is true yet the vector
				// views report no value.
				return transform != null;
			}
		}

		public Transform Transform
		{
			get { return transform; }
			set
			{
				transform = value;
			}
		}

		public PropertyName Property
		{
			get { return property; }
			set { property = value; }
		}

		public Vector3? GetVector3(PropertyName propertyName)
		{
			if(transform == null)
			{
				return null;
			}

			// Position is the only property read; None and any other value fall through to null.
			switch (propertyName)
			{
				case PropertyName.Position:
					return transform.position;
			}

			return null;
		}

		public void SetTransform(Transform transform, PropertyName property)
		{
			this.transform = transform;
			this.property = property;
		}

		public void UsePosition(Transform transform)
		{
			SetTransform(transform, PropertyName.Position);
		}
	}
}
