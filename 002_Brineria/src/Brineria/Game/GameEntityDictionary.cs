/*
 * Pools dictionaries keyed by GameEntity that use the shared entity comparer. Get hands out a
 * pooled or new instance marked reusable, and Dispose clears it and pushes it back. The cache is a
 * static field of a generic class, so each T has its own pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;

namespace Brineria.Game
{
    /// <summary>
    /// GameEntity based dictionary. Pooled for reuse.
    /// Use with using{} block or implicit Dispose()
    /// </summary>
    public class GameEntityDictionary<T> : Dictionary<GameEntity, T>, IDisposable
    {
        private bool _reusable;

        public GameEntityDictionary() : base(GameEntity.Equality.Default)
        {
        }

        public GameEntityDictionary(int capacity): base(capacity, GameEntity.Equality.Default)
        {
        }

        private static readonly Stack cache = new Stack();

        public static GameEntityDictionary<T> Get()
        {
            if (cache.Count < 1)
            {
                var created = new GameEntityDictionary<T>();
                created._reusable = true;
                return created;
            }

            var result = cache.Pop() as GameEntityDictionary<T>;
            result._reusable = true;
            return result;
        }

        /// <summary>
        /// Only instances from Get return to the pool, and constructor-built ones never do. The
        /// flag is cleared first, so a second Dispose does nothing instead of pushing the same
        /// instance twice.
        /// </summary>
        public void Dispose()
        {
            if (!_reusable)
                return;

            _reusable = false;

            Clear();
            cache.Push(this);
        }
    }
}
