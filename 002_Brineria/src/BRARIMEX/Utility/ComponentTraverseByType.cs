/*
 * Yields the first non-null component of the given type on the given transform, then on each
 * descendant in breadth-first order, and skips transforms that have none. The constructor borrows
 * a pooled TransformTraverse and a pooled list, and Dispose returns both and clears every field. A
 * null transform or type leaves both unset, so MoveNext returns false at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Collections;
using UnityEngine;

namespace BRARIMEX.Utility
{
	public struct ComponentTraverseByType : IEnumerator, IEnumerable<Component>, IEnumerator<Component>
	{
		private Type _type;
		private Component _current;
		private List<Component> _components;
		private IEnumerator<Transform> _traverse;

		public ComponentTraverseByType(Transform transform, Type type)
		{
			_type = type;
			_current = null;
			_traverse = null;
			_components = null;
			if (transform == null || type == null) return;
			var traverse = TransformTraverse.Get();
			traverse.Root = transform;
			_traverse = traverse;
			_components = ListPool<Component>.Lazy.Get();
		}

		object IEnumerator.Current
		{
			get { return _current; }
		}

		IEnumerator<Component> IEnumerable<Component>.GetEnumerator()
		{
			return this;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this;
		}

		public bool MoveNext()
		{
			if (_traverse == null) return false;
			_current = null;
			while (_current == null && _traverse.MoveNext())
			{
				// GetComponents refills the shared list with this transform's matches, and
				// clearing it after a hit leaves it empty for the next transform.
				_traverse.Current.GetComponents(_type, _components);
				if (_components.Count > 0)
				{
					// Only the first entry that passes Unity's null check is kept, so a transform
					// with several matches still yields once.
					_current = _current = _components.Find(x => x != null);
					_components.Clear();
				}
			}
			return _current != null;
		}

		public void Reset()
		{
			if (_traverse != null) _traverse.Reset();
		}

		public void Dispose()
		{
			if (_traverse != null) TransformTraverse.Release(_traverse as TransformTraverse);
			if (_components != null) ListPool<Component>.Lazy.Return(_components);
			_type = null;
			_current = null;
			_traverse = null;
			_components = null;
		}

		public Component Current
		{
			get { return _current; }
		}

		public ComponentTraverseByType GetEnumerator()
		{
			return this;
		}
	}
}
