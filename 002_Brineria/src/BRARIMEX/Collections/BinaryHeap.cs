/*
 * Implements a binary max-heap stored in the first size slots of array. The root at index 0 is the
 * largest item by comparer, and the children of slot i sit at 2i+1 and 2i+2. Enqueue appends and
 * sifts up, Dequeue moves the last item to the root and sifts down, and other changes sift both
 * ways from the changed slot. The IList members expose heap order, not sorted order, and Insert
 * ignores its index. Because array and size are public, code that writes them directly must
 * restore order with Heapify.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
    /// <summary>
    /// Binary Heap implementation used for the sake of easily integrating internal structure into the game engine.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BinaryHeap<T> : IList<T>
    {
        protected IComparer<T> comparer;
        public T[] array;
        public int size;

        #region Constructors
        public BinaryHeap() : this(0, null)
        {
            
        }

        public BinaryHeap(IComparer<T> comparer) : this(0, comparer)
        {
            
        }

        public BinaryHeap(int capacity) : this(capacity, null)
        {
        }

        public BinaryHeap(int capacity, IComparer<T> comparer)
        {
            this.array = new T[capacity];
            this.comparer = comparer ?? Comparer<T>.Default;
        }
        
        public BinaryHeap(T[] array) : this(array, null)
        {
        }

        /// <summary>
        /// The given array is used in place rather than copied, and Heapify reorders it. Every slot
        /// of it counts as a live item.
        /// </summary>
        public BinaryHeap(T[] array, IComparer<T> comparer)
        {
            this.array = array;
            this.size = array.Length;
            this.comparer = comparer ?? Comparer<T>.Default;
            Heapify();
        }
        #endregion

        #region Interface Implementation:
        void IList<T>.Insert(int index, T item)
        {
            Enqueue(item);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            for (int i = 0; i < size; i++)
            {
                yield return array[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            for (int i = 0; i < size; i++)
            {
                yield return array[i];
            }
        }

        public bool IsReadOnly { get { return false; } }
        #endregion

		#region IList Properties
		public int Count { get { return size; }}

        public T this[int index]
		{
			get
			{
				if (index >= size)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				return array[index];
			}
			set
			{
				if (index >= size)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				
				// Writing an equal value changes nothing, so it returns early. Otherwise only one
				// of the two sifts actually moves the new value.
				EqualityComparer<T> c = EqualityComparer<T>.Default;
				
				if (c.Equals(array[index], value))
				{
					return;
				}
				
				array[index] = value;
				ShiftUp(index);
				ShiftDown(index);
			}
		}
		#endregion
        
        #region Main Methods
		/// <summary>
		/// An empty heap returns default(T), which for value types cannot be told apart from a
		/// stored default; check Count first.
		/// </summary>
		public T Peek()
		{
			return size > 0 ? array[0] : default(T);
		}

		public void Enqueue(T value)
		{
            ArrayTools.GrowPow2(ref array, size, size + 1);
			array[size] = value;
			// The new item is sifted up from slot size before size is incremented; ShiftUp reads
			// only parents, which all lie below that slot.
			ShiftUp(size);
			++size;
		}
		
		public T Dequeue()
		{
			if (size < 1)
			{
				return default(T);
			}
			
			T value = array[0];
			
			// Pre-decrementing makes size point at the last item, which fills the root before its
			// old slot is cleared. For example, [9, 5, 7] returns 9 and leaves [7, 5].
			array[0] = array[--size];
			// remove your garbage
			array[size] = default(T);
			
			ShiftDown(0);
			
			return value;
		}

		public void Heapify()
		{
			if (size < 1)
			{
				return;
			}

			// Slots past size / 2 are leaves and need no sifting. Working from the bottom up means
			// each subtree is already a heap when its parent is sifted down.
			for (int i = size / 2; i >= 0; i--)
			{
				ShiftDown(i);
			}
		}
		
		/// <summary>
		/// updates the order of the object if the objects order got changed.
		/// </summary>
		/// <param name="item"></param>
		public void Refresh(T item)
		{
			// Used after an item's ordering value changed while it was in the heap. The item is
			// found by Equals, so the first equal item is the one that gets re-sifted.
			int index = IndexOf(item);
			if(index < 0)
			{
				return;
			}
			
			ShiftUp(index);
			ShiftDown(index);
		}
		#endregion

		#region IList Methods
		public void Add(T item)
		{
			Enqueue(item);
		}

		public bool Remove(T item)
		{
			int indexOf = IndexOf(item);
			if (indexOf < 0)
			{
				return false;
			}

			RemoveAt(indexOf);
			
			return true;
		}

		public bool Remove(T item, IEqualityComparer<T> equality)
		{
			int indexOf = IndexOf(item, equality);
			if (indexOf < 0)
			{
				return false;
			}

			RemoveAt(indexOf);
			
			return true;
		}

		public void RemoveAt(int index)
		{
			if (index < 0 || index >= size)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			
			// The last item fills the removed slot. If the removed slot was the last one, index
			// now equals size and nothing needs to move.
			array[index] = array[--size];
			array[size] = default(T);
			if (index == size)
			{
				return;
			}
			
			ShiftUp(index);
			ShiftDown(index);
		}

		public int IndexOf(T item)
		{
			EqualityComparer<T> equality = EqualityComparer<T>.Default;
			for (int i = 0; i < size; i++)
			{
				if (equality.Equals(array[i], item))
				{
					return i;
				}
			}
			
			return -1;
		}

		public int IndexOf(T item, IEqualityComparer<T> equality)
		{
			for (int i = 0; i < size; i++)
			{
				if (equality.Equals(array[i], item))
				{
					return i;
				}
			}
			
			return -1;
		}

		public void Clear()
		{
			size = 0;
			// The whole array is cleared, not just the first size slots, so no stale references
			// remain, and the capacity is kept.
			System.Array.Clear(array, 0, array.Length);
		}

		public bool Contains(T item)
		{
			EqualityComparer<T> equality = EqualityComparer<T>.Default;
			
			for (int i = 0; i < size; i++)
			{
				if (equality.Equals(array[i], item))
				{
					return true;
				}
			}
			
			return false;
		}
		
		public void CopyTo(T[] buffer, int index)
		{
			System.Array.Copy(array, 0, buffer, index, size);
		}

		public Enumerator GetEnumerator()
		{
			return new Enumerator(this);
		}
		#endregion

		#region Utility
		protected bool IsMore(int x, int y)
		{
			return Compare(array[x], array[y]) > 0;
		}
		
		protected int Compare(T x, T y)
		{
			// Falls back to the default comparer if a subclass has set comparer to null.
			return (comparer ?? Comparer<T>.Default).Compare(x, y);
		}
		
		private void ShiftUp(int index)
		{
			if (index <= 0)
			{
				return;
			}
			
			int parentIndex = IndexOfParent(index);
			// IndexOfParent(0) is 0 under integer division, so the index > 0 test is what stops
			// the loop at the root.
			while (index > 0 && IsMore(index, parentIndex))
			{
				T tmp = array[parentIndex];
				array[parentIndex] = array[index];
				array[index] = tmp;
				
				index = parentIndex;
				parentIndex = IndexOfParent(index);
			}
		}
		
		private void ShiftDown(int parent)
		{
			while (true)
			{
				int candidate = parent;
				int left = IndexOfLeft(parent);
				int right = IndexOfRight(parent);

				// The larger child is chosen so that the value moved up is at least as large as
				// its sibling, which keeps the heap rule below it.
				if (left < size && IsMore(left, candidate))
				{
					candidate = left;
				}
				if (right < size && IsMore(right, candidate))
				{
					candidate = right;
				}
				if (candidate == parent)
				{
					break;
				}

				T tmp = array[parent];
				array[parent] = array[candidate];
				array[candidate] = tmp;

				parent = candidate;
			}
		}
		
		private static int IndexOfLeft(int index)
		{
			return 2 * index + 1;
		}

		private static int IndexOfRight(int index)
		{
			return 2 * index + 2;
		}

		private static int IndexOfParent(int index)
		{
			return (index - 1) / 2;
		}
		#endregion

		public struct Enumerator
		{
			public int index;
			private BinaryHeap<T> instance;
			public T now;
			
			public Enumerator(BinaryHeap<T> instance)
			{
				this.index = 0;
				this.now = default(T);
				this.instance = instance;
			}

			public T Current { get { return now; } }
			
			/// <summary>
			/// Reads the heap's current array and size on each step and keeps no version stamp, so
			/// changes made while enumerating go undetected.
			/// </summary>
			public bool MoveNext()
			{
				if (index >= instance.size)
				{
					return false;
				}
				
				now = instance.array[index++];
				return true;
			}

			public void Reset()
			{
				index = 0;
			}

			public void Dispose()
			{
			}
		}
    }
}
