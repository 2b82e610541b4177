/*
 * Holds an entity and a quantity, with two kinds of equality. Equals compares type, ID and count,
 * while EntityEquality compares only type and ID, which suits dictionaries that merge counts per
 * entity.
 */
using System;
using System.Collections.Generic;

namespace Brineria.Game
{
    public struct GameEntityCount : IEquatable<GameEntityCount>
    {
        public GameEntity entity;
        public int count;

        public GameEntityCount(GameEntity entity)
        {
            this.entity = entity;
            this.count = 0;
        }

        public GameEntityCount(GameEntity entity, int count)
        {
            this.entity = entity;
            this.count = count;
        }

        public static readonly GameEntityCount Void = new GameEntityCount(GameEntity.Void, 0);

        public bool IsVoid => entity.IsVoid;

        /// <summary>
        /// True when the count is zero or the entity reports itself empty, so (X, 0) and an empty
        /// entity with count 5 are both empty; IsVoid looks only at the entity.
        /// </summary>
        public bool IsEmpty => this.count == 0 || entity.IsEmpty;

        public bool Equals(GameEntityCount other)
        {
            if (this.entity.type != other.entity.type)
                return false;

            if (this.entity.ID != other.entity.ID)
                return false;

            if (this.count != other.count)
                return false;

            return true;
        }

        public override string ToString()
        {
            return entity + " Count: " + count;
        }

        public class EntityEquality : IEqualityComparer<GameEntityCount>
        {
            public static EntityEquality Default = new EntityEquality();

            public bool Equals(GameEntityCount x, GameEntityCount y)
            {
                if (x.entity.type != y.entity.type)
                    return false;

                if (x.entity.ID != y.entity.ID)
                    return false;

                return true;
            }

            /// <summary>
            /// Hashes only the entity, matching Equals, which ignores count, so (X, 2) and (X, 7)
            /// get the same hash.
            /// </summary>
            public int GetHashCode(GameEntityCount x)
            {
                return x.entity.GetHashCode();
            }
        }
    }
}
