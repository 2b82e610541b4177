/*
 * Walks a transform and its descendants breadth-first, root first, and queues a transform's
 * children only when MoveNext steps past it. With OnlyActive set, an inactive root ends the walk
 * at once. An inactive descendant is still visited, but its children are never queued. Instances
 * are pooled on a static stack: Get pops one or creates one, Release clears Root and OnlyActive
 * and pushes it back, and the static ForEach, Find and FindMany borrow one for a single pass.
 */
#pragma warning disable 618
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using UnityEngine;

namespace BRARIMEX.Utility
{
	[Obsolete("Use TransformLevelByLevel")]
	public class TransformTraverse : DisposableObject, IEnumerator, IEnumerator<Transform>
	{
		protected static Stack<TransformTraverse> stack;

		protected bool isNew;
		protected bool onlyActive;
		protected Queue<Transform> queue;
		protected Transform root;
		protected Transform current;



		public TransformTraverse() : this(null, false)
		{
		}

		public TransformTraverse(Transform root) : this(root, false)
		{
		}

		public TransformTraverse(Transform root, bool onlyActive)
		{
			this.isNew = true;
			this.root = root;
			this.onlyActive = onlyActive;
		}

		void IEnumerator.Reset()
		{
			isNew = true;
			current = null;
			if (queue != null) queue.Clear();
		}

		object IEnumerator.Current
		{
			get { return current; }
		}

		public static TransformTraverse Get()
		{
			return stack != null && stack.Count > 0 ? stack.Pop() : new TransformTraverse();
		}

		public static void Release(TransformTraverse traverse)
		{
			if (traverse == null) return;
			traverse.Root = null;
			traverse.onlyActive = false;
			if (stack == null) stack = new Stack<TransformTraverse>();
			stack.Push(traverse);
		}

		public static void ForEach(Transform root, Action<Transform> action)
		{
			var traverse = Get();
			traverse.Root = root;
			traverse.ForEach(action);
			Release(traverse);
		}

		public static Transform Find(Transform root, Predicate<Transform> match)
		{
			var traverse = Get();
			traverse.Root = root;
			var result = traverse.Find(match);
			Release(traverse);
			return result;
		}

		public static List<Transform> FindMany(Transform root, Predicate<Transform> match)
		{
			var traverse = Get();
			traverse.Root = root;
			var result = traverse.FindMany(match);
			Release(traverse);
			return result;
		}

		public Transform Root
		{
			get { return root; }
			set
			{
				// Setting the same root keeps the walk where it is, while a different root
				// restarts it from the top.
				if (root == value) return;
				root = value;
				DoReset();
			}
		}

		public bool OnlyActive
		{
			get { return onlyActive; }
			set { onlyActive = value; }
		}

		public Transform Current
		{
			get { return current; }
		}

		public void ForEach(Action<Transform> action)
		{
			DoReset();
			while (DoMoveNext())
				action.Invoke(current);
		}

		public Transform Find(Predicate<Transform> match)
		{
			// A root with no children returns null without testing the root against match, and
			// FindMany likewise returns null rather than an empty list.
			if (root == null || root.childCount < 1) return null;
			DoReset();
			while (DoMoveNext())
				if (match.Invoke(current))
					return current;
			return null;
		}

		public List<Transform> FindMany(Predicate<Transform> match)
		{
			if (root == null || root.childCount < 1) return null;
			var list = new List<Transform>();
			DoReset();
			while (DoMoveNext())
				if (match.Invoke(current))
					list.Add(current);
			return list;
		}

		protected bool DoMoveNext()
		{
			if (isNew)
			{
				isNew = false;
				// The first step yields the root itself, or null if OnlyActive rejects it, which
				// ends the walk.
				current = onlyActive ? GetOnlyActive(root) : root;
			}
			else if (current)
			{
				if (queue == null) queue = new Queue<Transform>(current.childCount);
				EnqueuChildren(onlyActive ? GetOnlyActive(current) : current, queue);
				// Example: root A has children B and C, and B has child D. The steps yield A, B,
				// C, D, because D is queued only when the walk leaves B, and by then C is already
				// waiting.
				current = queue.Count > 0 ? queue.Dequeue() : null;
			}
			// Unity's bool conversion also treats a destroyed transform as false, which ends the
			// walk.
			return current;
		}

		protected void DoReset()
		{
			isNew = true;
			current = null;
			if (queue != null) queue.Clear();
		}

		public bool MoveNext()
		{
			return DoMoveNext();
		}

		private static Transform GetOnlyActive(Transform transform)
		{
			if (transform == null) return null;
			var go = transform.gameObject;
			if (go == null) return null;
			if (!go.activeSelf) return null;
			return transform;
		}

		private static void EnqueuChildren(Transform parent, Queue<Transform> queue)
		{
			if (parent == null) return; //no error thrown, allowing for a clean DoMoveNext()
			if (queue == null) throw new ArgumentNullException("queue");
			for (int i = 0, n = parent.childCount; i < n; i++)
				queue.Enqueue(parent.GetChild(i));
		}

		private static void EnqueuChildren(Transform parent, List<Transform> queue)
		{
			if (parent == null) return; //no error thrown, allowing for a clean DoMoveNext()
			if (queue == null) throw new ArgumentNullException("queue");
			var count = parent.childCount;
			queue.EnsureCapacity(count);
			for (int i = 0; i < count; i++)
				queue.Add(parent.GetChild(i));
		}
	}
}
