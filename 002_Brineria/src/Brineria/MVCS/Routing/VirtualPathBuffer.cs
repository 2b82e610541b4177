/*
 * Builds a virtual path by appending PackValues and joining their text into a URL on demand. Url
 * rebuilds its cached string when clearing the dirty bit that Write sets returns true. Instances
 * come from and return to a static pool through Get and Dispose, and a bit in _state records that
 * an instance is in the pool.
 */
using System;
using System.Runtime.CompilerServices;

using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing
{
    public sealed class VirtualPathBuffer : IDisposable, IVirtualPath
    {
        private const int DIRTY_PATH_BIT = 1 << 0;
        private const int IN_CACHE_BIT = 7;

        private readonly static System.Collections.Stack cache = new System.Collections.Stack();
        public static VirtualPathBuffer Get()
        {
            if (cache.Count < 1)
                return new VirtualPathBuffer();
            var result = cache.Pop() as VirtualPathBuffer;
            result._state.ClearUnsafe(IN_CACHE_BIT);
            return result;
        }

        private Bit8 _state;
        private string _cacheUrl;
        private BRARIMEX.Collections.DynamicArray<PackValue> _values;
        private IRouteData _data;
        
        public VirtualPathBuffer()
        {
            _state = new Bit8();
        }

        public IRouteData Data
        {
            get { return _data; }
            set { _data = value; }
        }
        
        public string Url
        {
            get
            {
                if (_state.Clear(DIRTY_PATH_BIT))
                    _cacheUrl = CreateUrl();
                return _cacheUrl;
            }
        }
        
        public void Write(PackValue value)
        {
            if (_values == null)
                _values = BRARIMEX.Collections.DynamicArray<PackValue>.Lazy.Get();
            _values.Add(value);
            _state.SetUnsafe(DIRTY_PATH_BIT);
        }

        private string CreateUrl()
        {
            // With no written values, Url is null rather than an empty string.
            if (_values == null)
                return null;
            if (_values.size < 1)
                return null;
            using (var writer = BRARIMEX.IO.MemoryWriter.Get())
            {
                // Values are written back to back with no separator between them.
                for (int i = 0; i < _values.size; ++i)
                    _values.array[i].WriteTo(writer);
                return writer.AsText();
            }
        }

        public void Dispose()
        {
            _data = null;
            _cacheUrl = null;
            _state.ClearUnsafe(DIRTY_PATH_BIT);
            BRARIMEX.Collections.DynamicArray<PackValue>.Lazy.Return(ref _values);
            // The instance goes back to the pool only when Set on the in-cache bit returns true,
            // and Get clears that bit when it hands the instance out again.
            if (_state.Set(IN_CACHE_BIT))
                cache.Push(this);
        }
    }
}
