/*
 * Adds extension methods on Unity types: a guarded destroy, finiteness and near-zero tests for
 * vectors and bounds, Rect growing, clipping, intersecting and normalizing, null- and
 * parameter-checked Animator calls, and pivot placement that moves an object so a chosen
 * fractional point of a box lands on a given position. Rect and vector helpers take their struct
 * by value and return a modified copy, so callers must use the result. The Animator setters check
 * the name with HasParameter before writing, and the pivot methods share one offset formula.
 */
using System;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using UnityEngine;

namespace UnityEngine
{
	#region public static class UnityExtensions
	/// <summary>
	/// General extension methods for Unity.
	/// </summary>
	public static class UnityExtensions
	{
		#region Constants
		//=============================================================================================================
		
		/// <summary>
		/// Common error range to test float values for zero-ness.
		/// </summary>
		private const float FLOAT_EPSILON = 0.000001f;

		/// <summary>
		/// Cached copies of Unity's direction vectors; the pivot methods below build their offsets
		/// from LEFT, UP and BACK.
		/// </summary>
		public static readonly Vector3 UP = Vector3.up;
		public static readonly Vector3 LEFT = Vector3.left;
		public static readonly Vector3 BACK = Vector3.back;
		public static readonly Vector3 FORWARD = Vector3.forward;
		public static readonly Vector3 ZERO = Vector3.zero;
		public static readonly Vector3 ONE = Vector3.one;

		//=============================================================================================================
		#endregion //Constants

		#region - Destroy -

		/// <summary>
		/// Destroys the specified object if it is alive.
		/// </summary>
		public static bool Destroy(this Object value, bool canDestroyAsset = false)
		{
			// Unity's bool conversion is false both for null and for an already destroyed object,
			// so either case returns false with nothing done.
			if ( !value )
			{
				return false;
			}
			// In play mode Object.Destroy is deferred until the end of the current frame; the object
			// still exists until then. Outside play mode the object is destroyed immediately.
			if ( Application.isPlaying )
			{
				Object.Destroy(value);
			}
			else
			{
				// canDestroyAsset only takes effect on this path; in play mode it is ignored.
				Object.DestroyImmediate(value, canDestroyAsset);
			}
			return true;
		}

		#endregion // destroy

		#region - Math -

		//-------------------------------------------------------------------------------------------------------------
		public static bool IsValid(this Vector2 value)
		{
			return !float.IsNaN(value.x) 
				&& !float.IsInfinity(value.x) 
				&& !float.IsNaN(value.y)
				&& !float.IsInfinity(value.y);
		}


		//-------------------------------------------------------------------------------------------------------------
		public static bool IsEmpty(this Vector3 v, float e = UnityExtensions.FLOAT_EPSILON)
		{
			// Compares the squared length against e, so the default 0.000001 means a length under
			// 0.001; (0.0005, 0, 0) gives 0.00000025 and counts as empty.
			return v.x * v.x + v.y * v.y + v.z * v.z < e;
		}

		//-------------------------------------------------------------------------------------------------------------
		public static bool IsValid(this Vector3 v)
		{
			return !(
				float.IsNaN(v.x) ||
				float.IsNaN(v.y) ||
				float.IsNaN(v.z) ||
				float.IsInfinity(v.x) ||
				float.IsInfinity(v.y) ||
				float.IsInfinity(v.z)
			);
		}

		public static Rect Union(this Rect rect, Vector2 point)
		{
			// Setting min then max grows the rect to cover the point: (0,0,2,2) with point (3,-1)
			// gives min (0,-1) and max (3,2), that is (0,-1,3,3).
			rect.min = Vector2.Min(rect.min, point);
			rect.max = Vector2.Max(rect.max, point);
			return rect;
		}

		public static Rect Union(this Rect rect, Rect other)
		{
			rect.min = Vector2.Min(rect.min, other.min);
			rect.max = Vector2.Max(rect.max, other.max);
			return rect;
		}

		public static Rect Exclude(this Rect rect, Rect other)
		{
			// Only the top edge moves: yMax is pulled down to other.yMin, while x and other.yMax
			// play no part. For y 0..10 against other y 4..8 the result spans 0..4; if other.yMin
			// lies below rect.yMin the height turns negative and is clamped to zero at yMin.
			if ( rect.yMax > other.yMin )
			{
				rect.yMax = other.yMin;
			}
			if ( rect.width < 0.0f )
			{
				rect.width = 0.0f;
			}
			if ( rect.height < 0.0f )
			{
				rect.height = 0.0f;
			}
			return rect;
		}

		public static Rect Intersect(this Rect rect, Rect other)
		{
			// For disjoint rects the clamps leave a zero-size edge at the larger minimum:
			// (0,0,4,4) with (6,1,2,2) gives xMin 6 and xMax 4, so width is clamped to 0 while
			// height stays 2.
			rect.xMin = Mathf.Max(rect.xMin, other.xMin);
			rect.yMin = Mathf.Max(rect.yMin, other.yMin);
			rect.xMax = Mathf.Min(rect.xMax, other.xMax);
			rect.yMax = Mathf.Min(rect.yMax, other.yMax);
			if ( rect.width < 0.0f )
			{
				rect.width = 0.0f;
			}
			if ( rect.height < 0.0f )
			{
				rect.height = 0.0f;
			}
			return rect;
		}

		public static bool IntersectsWith(this Rect rect, Rect other)
		{
			// Strict comparisons mean rects that only share an edge still count as intersecting:
			// xMax 2 against xMin 2 passes.
			if ( rect.xMax < other.xMin )
			{
				return false;
			}
			if ( rect.xMin > other.xMax )
			{
				return false;
			}
			if ( rect.yMax < other.yMin )
			{
				return false;
			}
			if ( rect.yMin > other.yMax )
			{
				return false;
			}
			return true;
		}

		public static Rect Normalize(this Rect rect, float w, float h)
		{
			// Maps a pixel rect into 0..1 space: (50,100,200,100) over 400 by 200 gives
			// (0.125,0.5,0.5,0.5). A zero w or h yields infinity or NaN, since float division does
			// not throw.
			return new Rect(rect.xMin / w, rect.yMin / h, rect.width / w, rect.height / h);
		}
		
		public static Rect Normalize(this Rect rect, Vector2 size)
		{
			return new Rect(rect.xMin / size.x, rect.yMin / size.y, rect.width / size.x, rect.height / size.y);
		}

		//-------------------------------------------------------------------------------------------------------------
		public static bool IsPoint(this Bounds v, float e = UnityExtensions.FLOAT_EPSILON)
		{
			// IsPoint only checks that the extents are near zero; IsEmpty below also requires the
			// center near the origin.
			return IsEmpty(v.extents, e);
		}

		//-------------------------------------------------------------------------------------------------------------
		public static bool IsEmpty(this Bounds v, float e = UnityExtensions.FLOAT_EPSILON)
		{
			return IsEmpty(v.extents, e)
				&& IsEmpty(v.center, e);
		}

		#endregion // math

		#region - Animator -
		
		public static void TryInitialize(this Animator instance)
		{
			if ( instance == null )
			{
				return;
			}

			if ( !instance.isInitialized )
			{
				// Rebind runs only for an animator not yet initialized, so repeated calls do not
				// rebind each time.
				instance.Rebind();
			}
		}

		public static void TryPlay(this Animator instance, string state)
		{
			if ( instance == null )
			{
				return;
			}

			instance.Play(state);
		}

		/// <summary>
		/// Check to ensure animator has named parameter by hash value.
		/// </summary>
		public static bool HasParameter(this Animator animator, int nameHash)
		{
			if ( animator == null )
			{
				return false;
			}
			
			// Linear scan over all controller parameters on each call.
			for( int i = 0, count =  animator.parameterCount; i < count; i++ )
			{
				AnimatorControllerParameter p = animator.GetParameter(i);
				if( p.nameHash == nameHash )
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Check to ensure animator has named parameter.
		/// </summary>
		public static bool HasParameter(this Animator animator, string name)
		{
			if( animator == null || String.IsNullOrEmpty(name) )
			{
				return false;
			}

			for( int i = 0, count =  animator.parameterCount; i < count; i++ )
			{
				AnimatorControllerParameter p = animator.GetParameter(i);
				if( p.name == name )
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Sets named bool value if animator contains named parameter.
		/// </summary>
		public static bool TrySetBool(this Animator animator, string name, bool value)
		{
			if ( animator == null )
			{
				return false;
			}

			// The name lookup scans the parameters on each call, and the parameter's type is not
			// checked before setting.
			if ( !animator.HasParameter(name) )
			{
				return false;
			}
			animator.SetBool(name, value);
			return true;
		}
		
		/// <summary>
		/// Sets named integer value if animator contains named parameter.
		/// </summary>
		public static bool TrySetInteger(this Animator animator, string name, int value)
		{
			if ( animator == null )
			{
				return false;
			}

			if ( !animator.HasParameter(name) )
			{
				return false;
			}
			animator.SetInteger(name, value);
			return true;
		}
		
		/// <summary>
		/// Sets named float value if animator contains named parameter.
		/// </summary>
		public static bool TrySetFloat(this Animator animator, string name, float value)
		{
			if ( animator == null )
			{
				return false;
			}

			if ( !animator.HasParameter(name) )
			{
				return false;
			}
			animator.SetFloat(name, value);
			return true;
		}
		
		#endregion // Animator

		
		#region - Collider -

		public static void SetPivot(this Collider collider, Vector3 center, Vector3 pivot)
		{
			if ( collider == null )
			{
				return;
			}

			// Collider bounds are the world-space axis-aligned box, so size reflects scale and
			// rotation as well.
			var bounds   = collider.bounds;
			var rotation = collider.transform.rotation;

			var size = bounds.size;
			
			// Offsets the position from center by (pivot - 0.5) times the size along each rotated
			// axis, with x along LEFT and z along BACK. With no rotation, size.x 2 and pivot (1,
			// 0.5, 0.5), the position becomes center plus (-1, 0, 0); a pivot of (0.5, 0.5, 0.5)
			// leaves it at center.
			center += (rotation * UnityExtensions.LEFT) * (pivot.x - 0.5f) * size.x;
			center += (rotation * UnityExtensions.UP)   * (pivot.y - 0.5f) * size.y;
			center += (rotation * UnityExtensions.BACK) * (pivot.z - 0.5f) * size.z;

			collider.transform.position = center;
		}

		public static void SetPivot(this Collider2D collider, Vector3 center, Vector3 pivot)
		{
			if ( collider == null )
			{
				return;
			}
			
			var bounds   = collider.bounds;
			var rotation = collider.transform.rotation;
			
			var size = bounds.size;
			
			// Same offset formula as the Collider overload, applied to the 2D collider's bounds.
			center += (rotation * UnityExtensions.LEFT) * (pivot.x - 0.5f) * size.x;
			center += (rotation * UnityExtensions.UP)   * (pivot.y - 0.5f) * size.y;
			center += (rotation * UnityExtensions.BACK) * (pivot.z - 0.5f) * size.z;
			
			collider.transform.position = center;
		}
		
		public static void SetPivot(this Renderer renderer, Vector3 center, Vector3 pivot)
		{
			if ( renderer == null )
			{
				return;
			}
			
			var bounds   = renderer.bounds;
			var rotation = renderer.transform.rotation;

			var size = bounds.size;
			
			center += (rotation * UnityExtensions.LEFT) * (pivot.x - 0.5f) * size.x;
			center += (rotation * UnityExtensions.UP)   * (pivot.y - 0.5f) * size.y;
			center += (rotation * UnityExtensions.BACK) * (pivot.z - 0.5f) * size.z;
			
			renderer.transform.position = center;
		}

		public static void SetPivot(this Transform transform, Bounds bounds, Vector3 pivot)
		{
			var rotation = transform.rotation;

			var size   = bounds.size;
			// Starts from the supplied bounds' center, so the result ignores where the transform
			// currently is.
			var center = bounds.center;

			center += (rotation * UnityExtensions.LEFT) * (pivot.x - 0.5f) * size.x;
			center += (rotation * UnityExtensions.UP)   * (pivot.y - 0.5f) * size.y;
			center += (rotation * UnityExtensions.BACK) * (pivot.z - 0.5f) * size.z;

			transform.position = center;
		}

		public static void SetLocalPivot(this Transform transform, Vector3 center, Vector3 size, Vector3 pivot)
		{
			var rotation = transform.rotation;

			// Center and size are taken from local to world space first; TransformVector applies
			// rotation and scale, so a size component can come out negative and flip that axis's
			// offset.
			center = transform.TransformPoint(center);
			size   = transform.TransformVector(size);

			center += (rotation * UnityExtensions.LEFT) * (pivot.x - 0.5f) * size.x;
			center += (rotation * UnityExtensions.UP)   * (pivot.y - 0.5f) * size.y;
			center += (rotation * UnityExtensions.BACK) * (pivot.z - 0.5f) * size.z;
			
			transform.position = center;
		}

		#endregion // Collider
	}
	#endregion // UnityExtensions
}
