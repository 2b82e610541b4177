/*
 * Turns lists of game entities with counts into one lowercase text token whose entries are joined
 * by separators. Entry points take a price, a reward or an entity list and fill a temporary list.
 * Minify runs on that list when useMinify is set. Transform then maps each entity to a name and
 * quantity, and TransformSort orders the results when sort is set. The last Format overload writes
 * names, quantities or both, as the flags choose.
 */
using System.Collections.Generic;
using BRARIMEX.Collections;
using BRARIMEX.IO;

namespace Brineria.Game.Routing {
    /// <summary>
    /// Configuration value whose flags choose which parts of each entry are written. A default
    /// instance has every flag false and null separators, so it formats any list as an empty
    /// string.
    /// </summary>
    public struct GameTokenFormat {
        public bool sort;
        public bool useNames;
        public bool useQuantity;
        public bool useMinify;
        public string majorSeparator;
        public string minorSeparator;

        /// <summary>
        /// Preset that writes each entry as name, minor separator, quantity. For example, entries
        /// Wood 5 and Coin 10 sort to Coin then Wood and yield "coin_10|wood_5".
        /// </summary>
        public static GameTokenFormat Full = new GameTokenFormat {
            sort = true,
            useNames = true,
            useQuantity = true,
            majorSeparator = @"|",
            minorSeparator = @"_",
            useMinify = false,
        };

        /// <summary>
        /// useQuantity stays false here, so the same example gives "coin|wood".
        /// </summary>
        public static GameTokenFormat NameOnly = new GameTokenFormat {
            sort = true,
            useNames = true,
            majorSeparator = @"|",
            minorSeparator = @"_",
            useMinify = false,
        };

        /// <summary>
        /// useNames stays false, so only the counts are written, in name order: "10|5".
        /// </summary>
        public static GameTokenFormat QuantityOnly = new GameTokenFormat {
            sort = true,
            useQuantity = true,
            majorSeparator = @"|",
            minorSeparator = @"_",
            useMinify = false,
        };

        /// <summary>
        /// Gives the same settings as Full, built as a fresh local value.
        /// </summary>
        public static GameTokenFormat Create() {
            GameTokenFormat format;
            format.sort = true;
            format.useNames = true;
            format.useQuantity = true;
            format.majorSeparator = @"|";
            format.minorSeparator = @"_";
            format.useMinify = false;
            return format;
        }

        /// <summary>
        /// Formats the entities returned by GetPrice. The result string is fully built before the
        /// using blocks dispose the two temporary arrays.
        /// </summary>
        public string FormatPrice(ICommerceAgent transfer) {
            using (DynamicArray<GameEntityCount> items = DynamicArray<GameEntityCount>.Lazy.Get()) {
                using (DynamicArray<NameQuantity> buffer = DynamicArray<NameQuantity>.Get()) {
                    transfer.GetPrice(items);
                    if (useMinify) {
                        GameEntityTools.Minify(items, true);
                    }
                    TransformSort(items, buffer);
                    return Format(buffer);
                }
            }
        }

        /// <summary>
        /// Same pipeline as FormatPrice, but it formats only the products whose receiver is
        /// GameEntityTransfer.MainPlayer.
        /// </summary>
        public string FormatReward(ICommerceAgent transfer) {
            using (DynamicArray<GameEntityCount> items = DynamicArray<GameEntityCount>.Lazy.Get()) {
                using (DynamicArray<NameQuantity> buffer = DynamicArray<NameQuantity>.Get()) {
                    transfer.GetProductsByReceiver(GameEntityTransfer.MainPlayer, items);
                    if (useMinify) {
                        GameEntityTools.Minify(items, true);
                    }
                    TransformSort(items, buffer);
                    return Format(buffer);
                }
            }
        }

        /// <summary>
        /// Minify is applied to the caller's list itself, not to a copy, and here it is called
        /// without the extra true argument used by FormatPrice and FormatReward.
        /// </summary>
        public string Format(IList<GameEntityCount> items) {
            using (DynamicArray<NameQuantity> buffer = DynamicArray<NameQuantity>.Get()) {
                if (useMinify) {
                    GameEntityTools.Minify(items);
                }
                TransformSort(items, buffer);
                return Format(buffer);
            }
        }

        public string Format(IList<NameQuantity> items) {
            using (MemoryWriter writer = MemoryWriter.Get()) {
                Format(items, writer);
                // Lowercasing happens after all writing, so names and separators in the returned
                // string are all lowercase.
                writer.ToLowerCase();
                return writer.ToString();
            }
        }

        /// <summary>
        /// Writes no text and no separators when both useNames and useQuantity are false. In each
        /// mode the major separator goes before every entry except the first, so there is never a
        /// leading or trailing one.
        /// </summary>
        public void Format(IList<NameQuantity> items, ITextWriter writer) {
            if (useNames && useQuantity) {
                for (int i = 0, count = items.Count; i < count; i++) {
                    NameQuantity item = items[i];
                    if (i > 0) {
                        writer.Write(majorSeparator);
                    }
                    writer.Write(item.name);
                    writer.Write(minorSeparator);
                    writer.Write(item.quantity);
                }
            }
            else if (useNames) {
                for (int i = 0, count = items.Count; i < count; i++) {
                    NameQuantity item = items[i];
                    if (i > 0) {
                        writer.Write(majorSeparator);
                    }
                    writer.Write(item.name);
                }
            }
            else if (useQuantity) {
                for (int i = 0, count = items.Count; i < count; i++) {
                    NameQuantity item = items[i];
                    if (i > 0) {
                        writer.Write(majorSeparator);
                    }
                    writer.Write(item.quantity);
                }
            }
        }

        public void TransformSort(
          IList<GameEntityCount> items,
          DynamicArray<NameQuantity> buffer
        ) {
            // Sorting happens after every entry has been added, so it orders the whole buffer,
            // including anything the buffer already held.
            Transform(items, buffer);
            if (sort) {
                buffer.Sort(NameQuantitySort.Default);
            }
        }

        public void Transform(
          IList<GameEntityCount> items,
          ICollection<NameQuantity> buffer
        ) {
            for (int i = 0, count = items.Count; i < count; i++) {
                GameEntityCount entityCount = items[i];
                object entity = entityCount.entity.AsObject();
                IHaveName named = entity as IHaveName;
                string name = named != null ? named.Name : null;
                // An empty name becomes null so that it counts as unnamed in NameQuantitySort.
                if (string.IsNullOrEmpty(name)) {
                    name = null;
                }
                NameQuantity nameQuantity = new NameQuantity {
                    entity = entityCount.entity,
                    quantity = entityCount.count,
                    name = name,
                };
                buffer.Add(nameQuantity);
            }
        }

        /// <summary>
        /// Orders unnamed entries by entity type, then by ID. Any other pair is compared with
        /// ordinal string comparison, which puts a null name before every non-null name.
        /// </summary>
        public class NameQuantitySort : IComparer<NameQuantity> {
            public static readonly NameQuantitySort Default = new NameQuantitySort();

            public int Compare(NameQuantity x, NameQuantity y) {
                if (x.name == null && y.name == null) {
                    int type = x.entity.type.CompareTo(y.entity.type);
                    if (type == 0) {
                        type = x.entity.ID.CompareTo(y.entity.ID);
                    }
                    return type;
                }
                return string.CompareOrdinal(x.name, y.name);
            }
        }

        public struct NameQuantity {
            public GameEntity entity;
            public string name;
            public int quantity;
        }
    }
}
