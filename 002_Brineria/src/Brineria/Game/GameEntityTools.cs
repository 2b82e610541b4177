/*
 * Merges lists of entity counts so that each entity appears once with the sum of its counts, and
 * adds a per-entity total and an absolute-value helper. Both Minify overloads use one static
 * dictionary as scratch space, clearing it at the start of each call, and both rewrite the given
 * buffer in place and return it.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public static class GameEntityTools
    {
        private static readonly Dictionary<GameEntity, int> items;

        static GameEntityTools()
        {
            items = new Dictionary<GameEntity, int>(GameEntity.Equality.Default);
        }

        public static DynamicArray<GameEntityCount> Minify(this DynamicArray<GameEntityCount> buffer, bool cropZeroCountEntities)
        {
            if (buffer == null)
                return null;

            items.Clear();

            int count;

            for (int i = 0, n = buffer.size; i < n; i++)
            {
                var one = buffer.array[i];
                // The zero check applies to each input entry, not to the sum:
                // [(wood,2),(stone,0),(wood,3)] becomes [(wood,5)] with cropping and
                // [(wood,5),(stone,0)] without, while (wood,2),(wood,-2) still gives (wood,0).
                if (cropZeroCountEntities && one.count == 0)
                    continue;

                items.TryGetValue(one.entity, out count);

                items[one.entity] = count + one.count;
            }

            buffer.Clear();
            // Sets the size directly and fills the backing array; the number of distinct entities
            // is never larger than the original size.
            buffer.size = items.Count;

            var e = items.GetEnumerator();

            // Output order comes from enumerating the dictionary, not from the input order.
            for (int i = 0; e.MoveNext(); i++)
            {
                var kv = e.Current;
                buffer.array[i] = new GameEntityCount(kv.Key, kv.Value);
            }

            return buffer;
        }

        public static IList<GameEntityCount> Minify(this IList<GameEntityCount> buffer)
        {
            if (buffer == null)
                return null;

            items.Clear();
            int count;

            for (int i = 0, n = buffer.Count; i < n; i++)
            {
                var one = buffer[i];
                // Unlike the DynamicArray overload, this one always drops zero counts.
                if (one.count == 0)
                    continue;

                items.TryGetValue(one.entity, out count);

                items[one.entity] = count + one.count;
            }

            buffer.Clear();

            var e = items.GetEnumerator();

            while (e.MoveNext())
            {
                var kv = e.Current;
                buffer.Add( new GameEntityCount(kv.Key, kv.Value));
            }

            return buffer;
        }

        public static int TotalCount(this IList<GameEntityCount> buffer, GameEntity entity)
        {
            int count = 0;

            if (buffer == null)
                return count;

            for (int i = 0, n = buffer.Count; i < n; i++)
            {
                var one = buffer[i];
                // A null list gives 0; entries for other entities are skipped, and negative counts
                // lower the total.
                if(!one.entity.Equals(entity))
                    continue;

                count += one.count;
            }

            return count;
        }

        /// <summary>
        /// Works on a copy, so the caller's value is unchanged: -3 becomes 3, and zero or positive
        /// counts are returned as they are.
        /// </summary>
        public static GameEntityCount Positive(this GameEntityCount item)
        {
            if (item.count < 0)
                item.count = -item.count;

            return item;
        }

    }

}
