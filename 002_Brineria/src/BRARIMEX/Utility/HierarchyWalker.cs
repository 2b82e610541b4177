/*
 * Wraps a transform so that child lookups by index or by slash-separated path can be chained, as
 * in walker[0]["a/b"]. A missing or destroyed transform gives a walker around null instead of an
 * exception, and Count, gameObject and GetComponent then return 0 or null.
 */
using UnityEngine;

namespace BRARIMEX.Utility
{
	public struct HierarchyWalker
	{
		private readonly Transform _transform;


		public HierarchyWalker(Transform transform)
		{
			_transform = transform;
		}


		public static readonly HierarchyWalker Empty = default(HierarchyWalker);
		

		public Transform Transform
		{
			get { return _transform; }
		}

		public HierarchyWalker this[int i]
		{
			// An index below 0 or at or above childCount yields Empty rather than throwing.
			get { return _transform && i >= 0 && i < _transform.childCount ? new HierarchyWalker(_transform.GetChild(i)) : Empty; }
		}

		public HierarchyWalker this[string path]
		{
			get { return _transform ? new HierarchyWalker(UnityTools.FindByPath(_transform, path, '/')) : Empty; }
		}

		public int Count
		{
			get { return _transform ? _transform.childCount : 0; }
		}

		public GameObject gameObject
		{
			get { return _transform != null ? _transform.gameObject : null; }
		}

		public T GetComponent<T>() where T : Component
		{
			return _transform != null ? _transform.GetComponent<T>() : null;
		}

		public static explicit operator HierarchyWalker(Transform transform)
		{
			return new HierarchyWalker(transform);
		}

		public static explicit operator Transform(HierarchyWalker hierarchyWalker)
		{
			return hierarchyWalker._transform;
		}
	}
}
