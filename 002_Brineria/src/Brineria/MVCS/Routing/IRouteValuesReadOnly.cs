/*
 * Read access to PackValue entries by RouteKey: Has tests a key, and Get returns a bool with an
 * out value.
 */
using System.Collections;
using System.Collections.Generic;

using System;

using BRARIMEX;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Collections;

using Brineria;


namespace Brineria.MVCS.Routing{
    public interface IRouteValuesReadOnly : 
        IDisposable
    {
        int Count { get; }
        bool IsReadOnly { get; }
        IEnumerable<RouteKey> Keys { get; }
        PackValue this[RouteKey key] { get; }

        bool Has (RouteKey key);
        bool Get (RouteKey key, out PackValue value);

        /// <summary>
        /// Copies either into another values set under a RouteValuesCopyPolicy, or separately into
        /// caller key and value arrays starting at an offset.
        /// </summary>
        void CopyTo (IRouteValues other, RouteValuesCopyPolicy policy);
        void CopyKeysTo (RouteKey[] buffer, int offset);
        void CopyValuesTo (PackValue[] buffer, int offset);
    }
}
