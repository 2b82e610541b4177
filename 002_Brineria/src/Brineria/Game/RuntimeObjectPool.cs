using System;
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    /// <summary>
    /// A stack-backed pool, so the most recently returned object is handed out first.
    /// </summary>
    public abstract class RuntimeObjectPool<T> : Pool<T>
    {
        protected RuntimeObjectPool() : base(new StackRepository<T>())
        {
            // no-op
        }

        /// <summary>
        /// The object resource the pool works with
        /// </summary>
        public UnityEngine.Object ResourceObject { get; set; }

        /// <summary>
        /// Checks whether or not requested objects are ready
        /// </summary>
        public bool IsReady { get; protected set; }

        /// <summary>
        /// Checks whether or not the pool is filling its inner storage with requested objects
        /// </summary>
        public bool GettingReady { get; protected set; }

        /// <summary>
        /// A actions container that stores user requests made while the pool was not filled 
        /// </summary>
        public EventList<Action<T>> RequestQueue { get; set; }
    }
}
