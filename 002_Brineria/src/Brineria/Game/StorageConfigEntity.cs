/*
 * Describes a storage type and its capacity levels. StorageLevelsEntity keeps levels in a list
 * indexed by level number. Its Validate logs null entries, trims trailing ones and renumbers the
 * rest to match their index. GetDefault supplies a shared one-level fallback when a storage type
 * has no config.
 */
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;

namespace Brineria.Game
{
    public class StorageConfigEntity : IHaveID
    {
        private static StorageConfigEntity Default;

        public int type;
        public StorageLevelsEntity levels;

        public StorageConfigEntity()
        {
        }

        /// <summary>
        /// The fallback is built once, and the same instance is returned for every storage type. An
        /// error naming the requested type is logged on every call.
        /// </summary>
        public static StorageConfigEntity GetDefault(int storageType)
        {
            if (Default == null)
            {
                Default = new StorageConfigEntity
                {
                    levels = new StorageLevelsEntity
                    {
                        levels = new DynamicArray<StorageLevelEntity>
                        {
                            new StorageLevelEntity { level = 1, capacity = 10, price = null }
                        }
                    },
                    type = -1,
                    ID = -1,
                };
            }

            Debug.LogErrorFormat("No config for storage {0} ", storageType);
            return Default;
        }

        public int ID
        {
            get; set;
        }

        public void Validate()
        {
            if(levels == null)
            {
                Debug.LogErrorFormat("storage {0} levels are empty", type);
                return;
            }

            levels.Validate();
        }
    }

    public class StorageLevelEntity
    {
        public int level;
        public int capacity;
        public DynamicArray<GameEntityCount> price;
    }

    public class StorageLevelsEntity
    {
        public DynamicArray<StorageLevelEntity> levels;

        public StorageLevelsEntity()
        {
        }

        public int LevelsCount
        {
            get { return levels == null ? 0 : levels.size; }
        }

        public StorageLevelEntity GetLevel(int level, bool safe = false)
        {
            if (levels == null)
                return null;

            // When Get yields null and safe is set, GetClamped is tried instead; otherwise the
            // null is returned.
            var result = levels.Get(level);
            return result ?? (safe ? levels.GetClamped(level) : result);
        }

        /// <summary>
        /// Stores the entry at the index equal to its level, growing the list as needed. Level 2
        /// makes the size at least 3 and fills index 2, leaving other slots as they were.
        /// </summary>
        public void AddLevel(StorageLevelEntity level)
        {
            int needed = level.level + 1;
            if (levels == null)
            {
                levels = new DynamicArray<StorageLevelEntity>(needed);
            }
            else
            {
                levels.EnsureCapacity(needed);
            }

            if (levels.size < needed)
            {
                levels.size = needed;
            }

            levels.array[needed - 1] = level;
        }

        public void Validate()
        {
            if(levels == null)
            {
                Debug.LogError("storage levels are empty");
                return;
            }

            // Index 0 is not checked; the checks start at level 1.
            for (int n = 1; n < levels.size; n++)
            {
                StorageLevelEntity value = levels.array[n];
                if(value == null)
                {
                    Debug.LogErrorFormat("storage on level {0} is null", n);
                }
            }

            // A null gap is kept in place and skipped by the renumbering loop below.
            while (levels.Peek() == null)
                levels.Pop();

            // Renumbering makes each remaining entry's level equal its index, so a later AddLevel
            // puts it back in the same slot.
            for (int n = 1; n < levels.size; n++)
            {
                StorageLevelEntity value = levels.array[n];
                if (value != null)
                    value.level = n;
            }
        }
    }
}
