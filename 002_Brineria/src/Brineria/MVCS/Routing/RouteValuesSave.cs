/*
 * Snapshots the keys and values of a route value set into pooled arrays so they can be put back
 * later. The constructor or Save copies the current entries. Restore replaces the source's
 * contents with the snapshot, or clears the source when the snapshot was empty. Dispose drops the
 * source and returns the arrays to the pool.
 */
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing
{
    public struct RouteValuesSave
    {
        private IRouteValues _source;
        private DynamicArray<RouteKey> _keys;
        private DynamicArray<PackValue> _values;

        public RouteValuesSave(IRouteValues source)
        {
            if (source == null)
                throw new System.ArgumentNullException("source");
            _source = source;
            // An empty source keeps no arrays, and Restore then clears the source.
            int count = source.Count;
            if (count < 1)
            {
                _keys = null;
                _values = null;
                return;
            }
            _keys = DynamicArray<RouteKey>.Lazy.Get();
            _values = DynamicArray<PackValue>.Lazy.Get();
            _keys.EnsureCapacity(count);
            _values.EnsureCapacity(count);
            // Copies straight into the backing arrays after sizing them, then sets size by hand to
            // match.
            source.CopyKeysTo(_keys.array, 0);
            source.CopyValuesTo(_values.array, 0);
            _keys.size = count;
            _values.size = count;
        }

        public void Save(IRouteValues instance)
        {
            if (instance == null)
                throw new System.ArgumentNullException("instance");
            int count = instance.Count;
            // Retargets the snapshot at instance, so a later Restore writes into it rather than
            // into the earlier source.
            _source = instance;
            if (count < 1)
            {
                if (_keys != null)
                    DynamicArray<RouteKey>.Lazy.Return(ref _keys);
                if (_values != null)
                    DynamicArray<PackValue>.Lazy.Return(ref _values);
                return;
            }

            if (_keys != null)
                _keys.Clear();
            else
                _keys = DynamicArray<RouteKey>.Lazy.Get();
            if (_values != null)
                _values.Clear();
            else
                _values = DynamicArray<PackValue>.Lazy.Get();
            _keys.EnsureCapacity(count);
            _values.EnsureCapacity(count);
            instance.CopyKeysTo(_keys.array, 0);
            instance.CopyValuesTo(_values.array, 0);
            _keys.size = count;
            _values.size = count;
        }

        public void Restore(bool safely)
        {
            if (_source == null)
            {
                // With safely set, restoring a disposed or default snapshot does nothing;
                // otherwise it throws InvalidProgramException.
                if (safely)
                    return;
                throw new System.InvalidProgramException();
            }
            if (_keys == null || _keys.size < 1)
            {
                _source.Clear();
                return;
            }
            // Replace installs the saved keys and values in their saved order.
            _source.Replace(_keys.array, _values.array, 0, _keys.size);
        }

        public void Dispose()
        {
            _source = null;
            DynamicArray<RouteKey>.Lazy.Return(ref _keys);
            DynamicArray<PackValue>.Lazy.Return(ref _values);
        }
    }
}
