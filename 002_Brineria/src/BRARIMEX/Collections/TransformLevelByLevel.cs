/*
 * Walks a Transform hierarchy breadth-first using a pooled queue whose head is Current. The first
 * MoveNext seeds the queue, each later call dequeues the head and may enqueue its children, and
 * Leave makes the next call skip them. Without BreadthFirst, only the root and its direct children
 * are visited.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace BRARIMEX.Collections {
	
	public struct TransformLevelByLevel: IEnumerator, IEnumerable, System.IDisposable {
		
		enum State: byte {
			Unknown = 0,
			Leave = 1,
			EoF   = 2,
		}

		State state;
		Transform root;
		TraverseDepth depth;
		System.Collections.Generic.Queue<object> queue;

		public TransformLevelByLevel(Transform root)
			: this(root, TraverseDepth.IncludingSelf | TraverseDepth.IncludingChildren | TraverseDepth.BreadthFirst)
		{}

		public TransformLevelByLevel(Transform root, TraverseDepth depth) {
			this.root = root;
			this.queue = null;
			this.depth = depth;
			// A null or destroyed root makes the first MoveNext return false.
			this.state = root ? State.Unknown : State.EoF;
			if (depth == TraverseDepth.None) {
				throw new System.ArgumentOutOfRangeException("depth");
			}
		}
		
		System.Collections.IEnumerator IEnumerable.GetEnumerator() {
			return new TransformLevelByLevel(root, depth);
		}

		object IEnumerator.Current {
			get {
				return queue.Peek();
			}
		}
			
		public void Leave() {
			if (state == State.Unknown) {
				state = State.Leave;
			}
		}

		public Transform Current {
			get {
				return queue.Peek() as Transform;
			}
		}
		public TransformLevelByLevel GetEnumerator() {
			return new TransformLevelByLevel(root, depth);
		}

		public bool MoveNext() {
			if (state == State.EoF) {
				return false;
			}
			if (queue == null) {
				queue = QueuePool<System.Object>.Lazy.Get();
				if ((depth & TraverseDepth.IncludingSelf) != 0) {
					queue.Enqueue(root);
				}

				// The root's children are seeded here only when expanding the root later would not
				// reach them.
				if ((depth & TraverseDepth.IncludingChildren) != 0
					&& ((depth & TraverseDepth.IncludingSelf) == 0 || (depth & TraverseDepth.BreadthFirst) == 0)) {
					for (int i = 0, j = root.childCount; i < j; i++) {
						queue.Enqueue(root.GetChild(i));
					}
				}
			}
			else {
				Transform transform = queue.Dequeue() as Transform;
				// Leave drops only this transform's children, then the state returns to Unknown.
				if (state == State.Leave) {
					state = State.Unknown;
				}
				else if ((depth & (TraverseDepth.IncludingChildren | TraverseDepth.BreadthFirst)) == (TraverseDepth.IncludingChildren | TraverseDepth.BreadthFirst)) {
					// For root R with children A and B, and C under A, the order is R, A, B, C.
					for (int k = 0, l = transform.childCount; k < l; k++) {
						queue.Enqueue(transform.GetChild(k));
					}
				}
			}

			if (queue.Count > 0) {
				return true;
			}

			// An empty queue ends the walk and goes back to the pool, and EoF makes later calls
			// return false.
			state = State.EoF;
			QueuePool<object>.Lazy.Return(ref queue);
			return false;
		}

		public void Reset() {
			state = root ? State.Unknown : State.EoF;
			QueuePool<object>.Lazy.Return(ref queue);
		}
		
		public void Dispose() {
			root = null; Reset();
		}
	}
}
