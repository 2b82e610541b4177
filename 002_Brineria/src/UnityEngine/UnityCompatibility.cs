using UnityEngine;
using BRARIMEX;

namespace UnityEngine
{
	#region class UnityCompatibility
	/// <summary>
	/// A collection of compatibility aliases for functions and classes. <para />
	/// Not every v3.0 compliant member is defined here.<para />
	/// Also use this to define unity only extension methods,.
	/// </summary>
	public static class UnityCompatibility
	{
		/// <summary>
		/// Returns the world position of the pointer's raycast.
		/// </summary>
		public static Vector3 WorldPosition(this UnityEngine.EventSystems.PointerEventData pointer)
		{
			// Only meaningful when the pointer's current raycast hit something.
			return pointer.pointerCurrentRaycast.worldPosition;
		}

		/// <summary>
		/// Does a traverse search and returns the index of this child, -1 if undefined.
		/// </summary>
		public static int GetSiblingIndex(this Transform transform)
		{
			// Returns -1 for a null transform, a root transform, or one not found among its
			// parent's children.
			if ( transform == null )
			{
				return -1;
			}

			var parent = transform.parent;
			if ( parent == null )
			{
				return -1;
			}

			var count = parent.childCount;

			// Linear scan over the parent's children, so the cost grows with the sibling count.
			for ( int i = 0; i < count; i++ )
			{
				if ( parent.GetChild(i) == transform )
				{
					return i;
				}
			}
			
			return -1;
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		public static void SetSiblingIndex(this Transform transform, int index)
		{
			// Always throws, whatever the index.
			throw new System.NotSupportedException();
		}
	}

	#endregion //UnityCompatibility

}
