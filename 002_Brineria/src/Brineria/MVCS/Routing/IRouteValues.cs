/*
 * Mutable PackValue entries keyed by RouteKey; Set takes an overwrite flag, and Replace takes
 * parallel key and value arrays with an offset and a count.
 */
using System;

using BRARIMEX;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Collections;

using Brineria;


namespace Brineria.MVCS.Routing{
    public interface IRouteValues : 
        IDisposable,
        IRouteValuesReadOnly
    { 
        PackValue this [RouteKey key] { get; set; }
        void Set (RouteKey key, PackValue value, bool overwrite);
        bool Remove (RouteKey key);

        void Replace (
            RouteKey[] keys, 
            PackValue[] values, 
            int offset, 
            int count);
        
        void TrimExcess();
		void Clear();
    }
}
