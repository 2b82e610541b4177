/*
 * Implements ICollection<T> and IList<T> over a single slot that holds at most one item.
 * MonoCollection keeps the value in element and uses hasElement to tell an empty slot from one
 * holding default(T); Add, Clear and Remove flip that flag, and Count, Contains and the enumerator
 * read it. The nested Enumerator reads the slot through its collection reference, so it yields
 * whatever the slot holds at that moment. MonoList adds index access where 0 is the only valid
 * index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
    public class MonoCollection<T>
        : ICollection<T>
    {
        //========== class MonoCollection<T> ==================================

        public class Enumerator
            : DisposableObject,
                IEnumerator<T>,
                IEnumerator
        {
            /// <summary>
            /// Set by the first successful MoveNext, so the next call returns false; Reset clears
            /// it to allow another pass.
            /// </summary>
            protected bool hasMove;
            protected MonoCollection<T> collection;

            public Enumerator(MonoCollection<T> collection)
            {
                if (collection == null)
                {
                    throw new ArgumentNullException("collection");
                }

                this.collection = collection;
            }

            object IEnumerator.Current
            {
                get { return this.Current; }
            }
            /// <summary>
            /// Yields the single slot once when hasElement is set; an empty collection yields
            /// nothing.
            /// </summary>
            public bool MoveNext()
            {
                if (hasMove || !this.collection.hasElement)
                {
                    return false;
                }
                // The assignment evaluates to true, so the step is marked taken and reported in
                // one expression.
                return this.hasMove = true;
            }
            public void Reset()
            {
                this.hasMove = false;
            }
            public T Current
            {
                get
                {
                    // Throws before the first MoveNext and after Reset; once a step has been taken
                    // it keeps returning the slot, even after MoveNext has reported the end.
                    if (!hasMove)
                    {
                        throw new InvalidOperationException();
                    }

                    return this.collection.element;
                }
            }

            protected override void Dispose( bool disposing)
            {
                base.Dispose( disposing);
                if (disposing)
                {
                    // Only explicit disposal drops the collection reference.
                    this.collection = null;
                }
            }
        }

        protected T element;
        protected bool hasElement;

        //---------- Implementation ------------------------------------------

        public MonoCollection()
        {
            this.hasElement = false;
        }
        public MonoCollection(T value)
        {
            // Goes through Add so hasElement is set; a null value still counts as one stored item.
            this.Add(value);
        }

        //========== class MonoCollection<TObject> ==================================

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        public int Count
        {
            get
            {
                return hasElement ? 1 : 0;
            }
        }
        public int Capacity
        {
            get
            {
                return 1;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public void Add(T item)
        {
            if (hasElement)
            {
                // The slot must be emptied with Clear or Remove before another Add; MonoList's
                // indexer overwrites instead.
                throw new InvalidOperationException();
            }

            element = item;
            hasElement = true;
        }
        public void Clear()
        {
            // Resetting to default stops the collection holding the old reference.
            element = default(T);
            hasElement = false;
        }
        public bool Contains(T item)
        {
            if (!hasElement)
            {
                return false;
            }

            // A null item matches only a null element; for a value type T this test is always
            // false and the default comparer decides.
            if (item == null)
            {
                return element == null;
            }
            return EqualityComparer<T>.Default.Equals(element, item);
        }
        /// <summary>
        /// Copies the slot only when it holds an element, so an empty collection writes nothing.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex)
        {
            if (hasElement)
            {
                array[arrayIndex] = element;
            }
        }
        public bool Remove(T item)
        {
            if (!hasElement)
            {
                return false;
            }

            bool eq = item == null
                ? element == null
                : EqualityComparer<T>.Default.Equals(element, item);

            // On a match the slot is emptied, so Count drops from 1 to 0 and a later Add succeeds.
            if (eq)
            {
                Clear();
            }
            return eq;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new Enumerator(this);
        }
    }

    public class MonoList<T>
        : MonoCollection<T>,
        IList<T>
    {
        public MonoList() : base()
        {
        }
        public MonoList(T value) : base( value)
        {
        }

        //========== class MonoList<T> =======================================

        public int IndexOf(T item)
        {
            // The only possible position is 0, so a match gives 0 and anything else gives -1.
            return Contains(item) ? 0 : -1;
        }
        public void Insert(int index, T item)
        {
            // Uses the indexer, so index 0 overwrites or fills the slot and any other index
            // throws; nothing is shifted.
            this[index] = item;
        }
        public void RemoveAt(int index)
        {
            if (index != 0)
            {
                throw new ArgumentOutOfRangeException("index", index, string.Empty);
            }
            Clear();
        }
        public T this[int index]
        {
            get
            {
                if (index != 0)
                {
                    throw new ArgumentOutOfRangeException("index", index, string.Empty);
                }
                return element;
            }
            set
            {
                if (index != 0)
                {
                    throw new ArgumentOutOfRangeException("index", index, string.Empty);
                }
                // Overwrites whatever is stored and marks the slot filled, so unlike Add it works
                // on a full collection.
                element = value;
                hasElement = true;
            }
        }
    }
}
