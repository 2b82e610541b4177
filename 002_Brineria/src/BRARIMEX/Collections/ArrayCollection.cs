/*
 * Exposes arrays through collection interfaces without copying them. ArrayCollection<T> presents
 * the slice array[offset .. offset+size) as a read-only ICollection<T>, so its three fields must
 * describe a valid range before any member is called. ArrayLikeUnion keeps a growable list of
 * objects in one field. That field holds either a single value directly or an object[] whose first
 * size slots are live, and each member checks which form buffer holds before reading it.
 */
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
    /// <summary>
    /// provides a collection that operates on an array - required for extern method calls (synth)
    /// </summary>
    /// <typeparam name="T">Element Type</typeparam>
    public class ArrayCollection<T> : IEnumerable, ICollection<T>, IEnumerable<T>
    {
        public T[] array;
        public int size;
        public int offset;
        
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new QuickEnumerators.ArrayEnumeratorGeneric<T>(array, offset, offset + size);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new QuickEnumerators.ArrayEnumerator<T>(array, offset, offset + size);
        }

        public int Count
        {
            get { return size; }
        }
        
        public bool IsReadOnly
        {
            get { return true; }
        }
        
        public bool Contains(T item)
        {
            // IndexOf searches only the window and returns an absolute index, or -1 when the item
            // is absent. For a zero-based array, the i >= offset test is therefore the found case.
            int i = System.Array.IndexOf(array, item, offset, size);
            return i >= offset;
        }
        
        public void Add(T item)
        {
            // read-only
            throw new System.NotSupportedException();
        }
        
        public bool Remove(T item)
        {
            // read-only
            throw new System.NotSupportedException();
        }
        
        public void Clear()
        {
            // read-only
            throw new System.NotSupportedException();
        }

        public void CopyTo(T[] array, int index)
        {
            // An empty window returns here because Array.Copy rejects a null source even when the
            // length is zero.
            if (size < 1) return;
            // The window is copied to the start of the destination at index, so element
            // array[offset] lands at array[index] of the target.
            System.Array.Copy(this.array, offset, array, index, size);
        }

        public QuickEnumerators.ArrayEnumerator<T> GetEnumerator()
        {
            return new QuickEnumerators.ArrayEnumerator<T>(array, offset, offset + size);
        }
    }

    /// <summary>
    /// Because this is a struct, a copy shares the same buffer object but keeps its own size. An
    /// Add made through a copy does not change the original's size.
    /// </summary>
    public struct ArrayLikeUnion
    {
        public object buffer;
        public int size;

        public object this[int index]
        {
            get
            {
                if (index < 0 || index >= size)
                {
                    throw new System.ArgumentOutOfRangeException("index");
                }
                
                object[] array = buffer as object[];
                
                // Slot 0 is the only slot that may sit directly in buffer rather than in an array.
                // Any larger valid index means buffer is an object[].
                switch (index)
                {
                    case 0:
                        return array != null ? array[index] : buffer;
                    default:
                        return array[index];
                }
            }
        }

        public void Add(object value)
        {
            // NextPow2 returns the next power of two strictly above its input, so the first Add
            // already allocates two slots. After that the array grows when the new count reaches a
            // power of two: adding the 2nd item grows it to 4, and adding the 4th grows it to 8.
            GrowPow2(size + 1);

            object[] array = buffer as object[];
            if (array != null)
            {
                array[size] = value;
            }
            else
            {
                buffer = value;
            }
            
            ++size;
        }

        public void TrimExcess()
        {
            if (buffer == null)
            {
                return;
            }
            
            object[] array = buffer as object[];
            if (array == null)
            {
                return;
            }
            // Only an array longer than size is copied down; a single direct value or an
            // exact-length array is left as it is.
            if (array.Length == size)
            {
                return;
            }
            
            object[] copy = new object[size];
            System.Array.Copy(array, 0, copy, 0, size);
            buffer = copy;
        }

        public void Clear()
        {
            if (size < 1) return;
            object[] array = buffer as object[];
            // A single value held directly is simply dropped. An array keeps its capacity, and
            // only its live slots are nulled so they stop holding references.
            if (array == null)
            {
                buffer = null;
            }
            else 
            {
                System.Array.Clear(array, 0, size);
            }
            size = 0;
        }

        private void GrowPow2(int next)
        {
            // grow it if necessary
            next = NextPow2(next);
            // Only an input of 0 makes next equal 1, and one slot fits in buffer itself without an
            // array.
            if (next <= 1)
            {
                return;
            }

            object[] array = buffer as object[];
            int length = array != null ? array.Length : 1;
            if (length >= next) // noop when growth isn't required
            {
                return;
            }
            
            object[] copy = new object[next];
            
            switch (size)
            {
                case 0:
                    break;
                // With exactly one item, that item is either the direct value in buffer, which is
                // copied into slot 0, or the first entry of an existing array.
                case 1:
                    if (array != null)
                    {
                        goto default;
                    }
                    copy[0] = buffer;
                    break;
                default:
                    System.Array.Copy(array, 0, copy, 0, size);
                    break;
            }

            buffer = copy;
        }

        /// <summary>
        /// resizes the array, unlike TrimExcess, this does not remove null or excess values
        /// </summary>
        /// <param name="next"></param>
        private void Resize(int next)
        {
            if (next < size) throw new System.InvalidProgramException();
            
            object[] array = buffer as object[];
            int length = array != null ? array.Length : 1;
            if (length == next)
            {
                return;
            }

            object[] copy = next > 1 ? new object[next] : null;
            switch (size)
            {
                case 0:
                    break;
                case 1:
                    if (array != null)
                    {
                        goto default;
                    }
                    if (next > 1)
                    {
                        copy[0] = buffer;
                    }
                    break;
                default:
                    System.Array.Copy(array, 0, copy, 0, size);
                    break;
            }

            size = next;
            buffer = copy;
        }
        
        private static int NextPow2(int x)
        {
            // Each shift ORs the highest set bit into every lower bit, and the final +1 carries
            // past them. For example, 5 (101) becomes 7 (111) and then 8, and 4 also becomes 7 and
            // then 8.
            x |= x >> 1;
            x |= x >> 2;
            x |= x >> 4;
            x |= x >> 8;
            x |= x >> 16;
            return x + 1;
        }
    }
}
