/*
 * Walks a PackValue as a sequence of PackValues, whatever it holds: nothing, a single element, an
 * array, a list or other enumerable, or a pack whose entries are visited through its keys.
 * Initialize picks one category from the held reference, and Current and MoveNext then switch on
 * it. Array and list shapes use an index, and the other shapes use an inner enumerator created on
 * the first MoveNext. Instances can be pooled: Get takes one from a static stack or creates it,
 * and Dispose clears it and pushes it back, marking it with Int32.MinValue in _index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Runtime.Serialization;

namespace BRARIMEX.Serialization
{
    public class PackValueEnumerator : IDisposable, IEnumerator<PackValue>
    {
        private enum CollectionType
        {
            Empty,
            Element,
            PackValueArray,
            List,
            PackValueList,
            Enumerable,
            PackValueEnumerable,
            PackObject,
        }

        private int _max;
        private int _index;
        private PackValue _value;
        private IEnumerator _enumerator;
        private CollectionType _collectionType;

        private PackValueEnumerator() { }
        public PackValueEnumerator(PackValue value)
        {
            Initialize(value);
        }

        /// <summary>
        /// This stack is static, so it is shared by every instance; it holds disposed enumerators
        /// waiting for reuse by Get.
        /// </summary>
        private static readonly System.Collections.Stack cache = new Stack();
        public static PackValueEnumerator Get(PackValue value)
        {
            PackValueEnumerator obj;
            if (cache.Count > 0) obj = cache.Pop() as PackValueEnumerator;
            else obj = new PackValueEnumerator();
            // A pooled instance still carries the Int32.MinValue mark from Dispose, which would
            // make Reset return early, so the index is set to -1 first.
            obj._index = -1;
            obj.Reset();
            obj.Initialize(value);
            return obj;
        }

        private void Initialize(PackValue value)
        {
            // Reset runs under the previous category, so an inner enumerator left over from an
            // earlier value is disposed before the new category replaces it.
            Reset();
            _value = value;
            if (value.IsEmpty) _collectionType = CollectionType.Empty;
            else if (value.IsCollection)
            {
                // The order of tests matters. An array of PackValue also implements
                // IList<PackValue>. Generic PackValue lists are caught before
                // IEnumerable<PackValue>, so they get indexed access. Only collections not typed
                // as PackValue fall through to the non-generic IList and IEnumerable cases, and
                // Current wraps their items in new PackValues.
                if (value.reference is PackValue[])
                {
                    _collectionType = CollectionType.PackValueArray;
                    _max = (value.reference as PackValue[]).Length;
                }
                else if (value.reference is IList<PackValue>)
                {
                    _collectionType = CollectionType.PackValueList;
                    _max = (value.reference as IList<PackValue>).Count;
                }
                else if (value.reference is IEnumerable<PackValue>) _collectionType = CollectionType.PackValueEnumerable;
                else if (value.reference is IList)
                {
                    _collectionType = CollectionType.List;
                    _max = (value.reference as IList).Count;
                }
                else _collectionType = CollectionType.Enumerable;
            }
            else if (value.reference is IPackReadOnly)
            {
                _collectionType = CollectionType.PackObject;
                _max = (value.reference as IPackReadOnly).Count;
            }
            else
            {
                // A value that is neither a collection nor a pack is yielded once as itself, so
                // _max is 1.
                _collectionType = CollectionType.Element;
                _max = 1;
            }
        }

        public PackValue Current
        {
            get
            {
                switch (_collectionType)
                {
                    case CollectionType.Empty: throw new InvalidOperationException();
                    case CollectionType.Element:
                        // A single element is readable only after the first MoveNext, which moves
                        // _index from -1 to 0.
                        if (_index != 0) throw new InvalidOperationException();
                        return _value;
                    case CollectionType.PackValueArray: return (_value.reference as PackValue[])[_index];
                    case CollectionType.List: return new PackValue((_value.reference as IList)[_index]);
                    case CollectionType.PackValueList: return (_value.reference as IList<PackValue>)[_index];
                    case CollectionType.Enumerable: return new PackValue(_enumerator.Current);
                    case CollectionType.PackValueEnumerable: return (_enumerator as IEnumerator<PackValue>).Current;
                    case CollectionType.PackObject:
                        var obj = _value.reference as IPackReadOnly;
                        // Packs are iterated by key, and each key is looked up in the pack so that
                        // the entry's value, not the key, is returned.
                        var key = (_enumerator as IEnumerator<PackKey>).Current;
                        return obj[key];
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }
        object IEnumerator.Current { get { return Current; } }

        public bool MoveNext()
        {
            switch (_collectionType)
            {
                case CollectionType.Empty: return false;
                case CollectionType.Element:
                case CollectionType.PackValueArray:
                case CollectionType.List:
                case CollectionType.PackValueList: return (++_index) < _max;
                // Here _index only marks the first call by moving up from -1; that call creates
                // the inner enumerator, and later calls just advance it.
                case CollectionType.Enumerable: if (_index++ < 0) _enumerator = (_value.reference as IEnumerable).GetEnumerator(); return _enumerator.MoveNext();
                case CollectionType.PackValueEnumerable: if (_index++ < 0) _enumerator = (_value.reference as IEnumerable<PackValue>).GetEnumerator(); return _enumerator.MoveNext();
                case CollectionType.PackObject: if (_index++ < 0) _enumerator = (_value.reference as IPackReadOnly).Keys.GetEnumerator(); return _enumerator.MoveNext();
                default: throw new ArgumentOutOfRangeException();
            }
        }

        public void Reset()
        {
            if (_index == Int32.MinValue) return;

            _max = 0;
            _index = -1;
            switch (_collectionType)
            {
                case CollectionType.Enumerable:
                case CollectionType.PackValueEnumerable:
                case CollectionType.PackObject:
                    var disposable = _enumerator as IDisposable;
                    if (disposable != null) disposable.Dispose();
                    _enumerator = null;
                    break;
            }
        }

        public void Dispose()
        {
            Reset();
            // Reset has already returned early for an instance marked as disposed, and this check
            // keeps a second Dispose from pushing the same instance onto the cache twice.
            if (_index == Int32.MinValue) return;
            _collectionType = CollectionType.Empty;
            _index = Int32.MinValue;
            _value = default(PackValue);
            cache.Push(this);
        }
    }
}
