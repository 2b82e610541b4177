/*
 * Tracks player counters in stats packs: scene views in the runtime scope, the session count in
 * the persistent scope, and per-entity totals of tracked item gains and spends under by-level
 * keys. Transfers enter through SubmitGameTransfer, are filtered by genesis and entity type, and
 * are added under a key built as prefix.type-ID.inc or .dec. GetTransfersByLevelPrefix parses
 * those keys back into entity counts, and ClearKeysWithLevelPrefix removes them. Built key strings
 * are cached in a static dictionary shared by all instances.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using BRARIMEX.IO;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using static BRARIMEX.TextKey;

namespace Brineria.Game
{
    public class PlayerStats : UserStats
    {
        protected static readonly PackKey SessionsKey = "sessions";

        protected static readonly PackKey SceneViewsKey = "scene_views";

        protected static readonly PackKey LevelStatsKey = "level_stats";

        public static readonly string ByLevelTransfersPrefix = "by_level_item";

        /// <summary>
        /// Static cache from (prefix, entity, postfix) to the built key. It is shared by every
        /// instance, and entries are never removed.
        /// </summary>
        protected static readonly Dictionary<EntityKey, PackKey> EntityKeys =
            new Dictionary<EntityKey, PackKey>(EntityKey.Equality.Default);

        /// <summary>
        /// Passing null makes UserStats use the runtime type name, so the flush event path is built
        /// from PlayerStats.
        /// </summary>
        public PlayerStats() : base(null)
        {
        }

        public int SceneViews
        {
            get { return Runtime(false).Int32(SceneViewsKey); }
        }

        public int Sessions
        {
            get { return Persistent(false).Int32(SessionsKey); }
        }

        /// <summary>
        /// Reads the current value, adds one and writes it back, so the first call stores and
        /// returns 1.
        /// </summary>
        public int SubmitSceneView()
        {
            var count = SceneViews + 1;
            Runtime(true)[SceneViewsKey] = count;

            return count;
        }

        public int SubmitSession()
        {
            var count = Sessions + 1;
            Persistent(true)[SessionsKey] = count;
            return count;
        }

        public void SubmitGameTransfer(GameTransferLink transferLink)
        {
            GameEntity entity = transferLink.subject;
            GameTransfer transfer = transferLink.transfer;
            // Only transfers whose subject is None or Character are recorded; every other subject
            // type is ignored.
            switch (entity.type)
            {
                case GameEntityType.None:
                case GameEntityType.Character:
                    SubmitGameTransferToPlayer(transfer);
                    break;
            }
        }

        /// <summary>
        /// Appends one entry per by-level key to items without clearing it. A dec key yields a
        /// negative count, so an entity with both gains and spends appears twice with opposite
        /// signs.
        /// </summary>
        public void GetTransfersByLevelPrefix(IList<GameEntityCount> items)
        {
            IPackObject pack = Persistent(false);
            if(pack == null)
            {
                return;
            }

            using (DynamicArray<PackKey> keyCache = DynamicArray<PackKey>.Get())
            {
                pack.CopyKeysTo(keyCache);

                NullKeysWithoutPrefix(keyCache, ByLevelTransfersPrefix);

                for (int n = 0; n < keyCache.size; n++)
                {
                    PackKey key = keyCache.array[n];
                    if (key.name == null)
                        continue;

                    int sign;
                    GameEntity entity;
                    if (!ParseEntity(key.name, out entity, out sign))
                        continue;

                    int count = pack[key].AsInt32() * sign;
                    items.Add(new GameEntityCount(entity, count));
                }
            }
        }

        /// <summary>
        /// Returns the stored amount for the earn or spend key of item, or 0 when none is stored.
        /// Values are never negative because only absolute amounts are added.
        /// </summary>
        public int GetCountByLevelOf(GameEntity item, bool earn)
        {
            IPackObject pack = Persistent(false);
            if (pack == null)
            {
                return 0;
            }

            PackKey key = GetByLevelKey(item, earn);
            return pack[key].AsInt32(0);
        }

        public void ClearKeysWithLevelPrefix()
        {
            ClearKeysWithPrefix(Persistent(false), ByLevelTransfersPrefix);
        }

        /// <summary>
        /// The sign of the quantity picks the key, and its absolute value is added: +5 adds 5 under
        /// .inc, -5 adds 5 under .dec, and 0 adds nothing under .dec.
        /// </summary>
        protected void SubmitGameTransferToPlayer(GameTransfer transfer)
        {
            if (IsRequiredToTrackByLevel(transfer))
            {
                PackKey key = GetTransferByLevelKey(transfer);
                if (string.IsNullOrEmpty(key.name))
                    return;

                IPackObject pack = Persistent(true);

                int itemsCount = transfer.quanity;
                if (itemsCount < 0)
                    itemsCount *= -1;

                int itemsTransfersOfLevel = pack[key].AsInt32(0);
                pack[key] = itemsTransfersOfLevel + itemsCount;
            }
        }

        protected PackKey GetTransferByLevelKey(GameTransfer transfer)
        {
            var item = transfer.entity;
            var count = transfer.quanity;

            return GetByLevelKey(item, count > 0);
        }

        /// <summary>
        /// Payment, compensation and cheat transfers are never tracked. Of the rest, only equipment
        /// and resources with the two listed IDs count.
        /// </summary>
        protected bool IsRequiredToTrackByLevel(GameTransfer transfer)
        {
            switch (transfer.genesis)
            {
                case GameTransferGenesis.Payment:
                case GameTransferGenesis.Compensation:
                case GameTransferGenesis.Cheats:
                    return false;
            }

            var entity = transfer.entity;
            switch (entity.type)
            {
                case GameEntityType.Equipment:
                    return true;

                case GameEntityType.Resource:
                    switch (entity.ID)
                    {
                        case 1001:
                        case 1002:
                            return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Expects exactly three dot-separated parts, prefix.type-ID.sign. The first part is not
        /// checked, and the last must be inc (sign 1) or dec (sign -1). For example,
        /// by_level_item.3-7.dec gives type 3, ID 7 and sign -1.
        /// </summary>
        protected static bool ParseEntity(TextPiece piece, out GameEntity entity, out int sign)
        {
            sign = 0;
            entity = default(GameEntity);

            using (DynamicArray<TextPiece> cache = DynamicArray<TextPiece>.Get())
            {
                piece.Split('.', cache);

                if (cache.size != 3)
                    return false;

                TextPiece chunk = cache.array[1];
                TextPiece signChunk = cache.array[2];
                if (signChunk.Equals("inc"))
                {
                    sign = 1;
                }
                else if (signChunk.Equals("dec"))
                {
                    sign = -1;
                }
                else
                {
                    return false;
                }

                cache.Clear();
                // A negative type or ID adds another '-', so the middle part no longer splits into
                // two and parsing fails.
                chunk.Split('-', cache);

                if (cache.size != 2)
                    return false;

                if (!cache.array[0].AsInt32(out entity.type))
                    return false;

                if (!cache.array[1].AsInt32(out entity.ID))
                    return false;
            }

            return true;
        }

        protected static PackKey GetByLevelKey(GameEntity item, bool earn)
        {
            string postfix = earn ? "inc" : "dec";
            return GetEntityKey(ByLevelTransfersPrefix, item, postfix);
        }

        /// <summary>
        /// On a cache miss it builds prefix.type-ID.postfix, leaving out the dot after an empty
        /// prefix, and leaving out both the dot and the postfix when postfix is empty. It then
        /// lowercases the text and caches it.
        /// </summary>
        protected static PackKey GetEntityKey(string prefix, GameEntity item, string postfix)
        {
            PackKey achKey;
            EntityKey index = new EntityKey(prefix, item, postfix);
            if (EntityKeys.TryGetValue(index, out achKey))
                return achKey;

            using (MemoryWriter writer = MemoryWriter.Get())
            {
                if (writer.Write(prefix) > 0)
                {
                    writer.Write('.');
                }

                writer.Write(item.type);
                writer.Write('-');
                writer.Write(item.ID);

                if (!string.IsNullOrEmpty(postfix))
                {
                    writer.Write('.');
                    writer.Write(postfix);
                }

                writer.ToLowerCase();
                achKey = writer.AsText();
            }

            EntityKeys[index] = achKey;
            return achKey;
        }

        /// <summary>
        /// Cache key for GetEntityKey. Two keys match when both strings compare equal with == and
        /// the entities are equal by Equals.
        /// </summary>
        protected struct EntityKey
        {
            public string prefix;
            public GameEntity item;
            public string postfix;

            public EntityKey(string prefix, GameEntity item, string postfix)
            {
                this.prefix = prefix;
                this.item = item;
                this.postfix = postfix;
            }

            public sealed class Equality : IEqualityComparer<EntityKey>
            {
                public static readonly Equality Default = new Equality();

                public bool Equals(EntityKey x, EntityKey y)
                {
                    if (x.prefix != y.prefix)
                        return false;

                    if (!x.item.Equals(y.item))
                        return false;

                    if (x.postfix != y.postfix)
                        return false;

                    return true;
                }

                /// <summary>
                /// Mixes the three parts with XOR and distinct multipliers. A null string is
                /// skipped, which stays consistent with Equals since two nulls compare equal.
                /// </summary>
                public int GetHashCode(EntityKey x)
                {
                    var v = 0;
                    if (x.prefix != null)
                    {
                        v = (v * 31 * 1) ^ x.prefix.GetHashCode();
                    }
                    v = (v * 31 * 2) ^ (x.item.GetHashCode());
                    if (x.postfix != null)
                    {
                        v = (v * 31 * 3) ^ (x.postfix.GetHashCode());
                    }
                    return v;
                }
            }
        }
    }
}
