/*
 * Holds the DLC index: a base URL, a list of pack entries, and news entries keyed by name ignoring
 * case. After deserialization, OnDeserialized drops packs that repeat an earlier filename, so each
 * filename lookup finds a single entry. SavePack merges or appends one pack by filename.
 * ModifyPacks applies another index by pack name: matching packs are overwritten, packs missing
 * from it are disabled, and its news are merged in. Pack and news URLs are built by joining
 * baseUrl with their file names.
 */
using System;
using System.Collections.Generic;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Serialization;

namespace Brineria.Game.DLC
{
    /// <summary>
    /// Класс описания индексного файла DLC-паков.
    /// Умеет поддерживать версионность в некоторой степени, для этого у каждого пака есть свой хеш.
    /// </summary>
    public class DlcPacksFile : IResetable, IDeserializable, IDeserializeAware, ISerializeable
    {
        /// <summary>
        /// Static scratch set of pack names, shared by all instances and cleared at the start of
        /// each ModifyPacks call.
        /// </summary>
        private static readonly HashSet<string> uniqueNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        protected readonly DynamicArray<DlcPackInfo> packs;
        protected readonly Dictionary<string, DlcNewsInfo> news;

        public string baseUrl;
        public DlcUpdateVersion UpdateVersion;

        public DlcPacksFile()
        {
            packs = new DynamicArray<DlcPackInfo>();
            news = new Dictionary<string, DlcNewsInfo>(StringComparer.OrdinalIgnoreCase);
        }

        public IList<DlcPackInfo> Packs => packs;

        public IDictionary<string, DlcNewsInfo> News => news;

        /// <summary>
        /// True when no entries are held; null slots still count as entries.
        /// </summary>
        public bool IsEmpty => packs.size < 1;

        /// <summary>
        /// Joins baseUrl and the pack's Filename; a null pack gives null.
        /// </summary>
        public string GetPackUrl(DlcPackInfo pack)
        {
            if (pack == null)
            {
                return null;
            }

            return FileUtility.PathCombine(baseUrl, pack.Filename);
        }

        public string GetNewsUrl(DlcNewsInfo news)
        {
            if (news == null)
            {
                return null;
            }

            // News files sit below baseUrl in the DlcNewsInfo.pathPatch folder.
            return FileUtility.PathCombine(baseUrl, DlcNewsInfo.pathPatch, news.filename);
        }

        /// <summary>
        /// если пак с таким файлом существует, обновляет его данные, иначе добавляет новый пак 
        /// </summary>
        public void SavePack(DlcPackInfo pack)
        {
            // Matching uses exact, case-sensitive filenames; an existing entry keeps its object
            // and receives a serialized copy of pack, so references already held to it stay valid.
            var found = GetPackByFilename(pack.Filename);
            if (found != null)
            {
                pack.SerializeCopyTo(found, false);
            }
            else
            {
                packs.Add(pack);
            }
        }

        /// <summary>
        /// наложить указанный фильтр на список имеющихся DLC,
        /// то есть ненужные отключаем, нужные обновляем
        /// </summary>
        public void ModifyPacks(DlcPacksFile source)
        {
            if (source == null)
            {
                return;
            }

            // Source packs whose names have no local match are recorded but never added; only news
            // entries get added.
            uniqueNames.Clear();

            // обновляем все паки
            var fpacks = source.packs;
            for (var i = 0; i < fpacks.size; i++)
            {
                var fpack = fpacks.array[i];
                if (fpack == null)
                {
                    continue;
                }

                uniqueNames.Add(fpack.name);
                var pack = GetPackByName(fpack.name);
                if (pack == null)
                {
                    continue;
                }

                fpack.SerializeCopyTo(pack, false);
            }

            // отключаем те паки, которые не обнаружены в последнем наборе
            for (int i = 0, cnt = packs.Count; i < cnt; i++)
            {
                var pack = packs[i];
                if (uniqueNames.Contains(pack.name))
                {
                    continue;
                }

                // Clearing envs makes SatisfyEnv false for every environment, so the pack stays
                // listed but disabled, and Serialize writes all its enabled flags as 0.
                pack.envs.Clear();
            }

            foreach (var pair in source.news)
            {
                var key = pair.Key;
                // Existing news objects are updated in place; a new key receives the source's own
                // instance, which both files then share.
                if (news.TryGetValue(key, out var found))
                {
                    pair.Value.SerializeCopyTo(found, false);
                }
                else
                {
                    news[key] = pair.Value;
                }
            }
        }

        public void RemoveNulls()
        {
            packs.RemoveNulls();
        }

        #region Interfaces

        public void Reset()
        {
            baseUrl = null;

            packs.Clear();
            news.Clear();
        }

        public void Serialize(IPackWriteOnly info, ISerializationContext context)
        {
            info["baseUrl"] = baseUrl;
            info["packs"] = context.Serialize(packs);
            info["news"] = context.Serialize(news);
        }

        public void Deserialize(IPackReadOnly info, ISerializationContext context)
        {
            PackUtils.Ref(info, "baseUrl", ref baseUrl);
            context.UnpackList(info["packs"], packs);
            context.UnpackDictionary(info["news"], news);
            // UpdateVersion is read from the same record as the index itself, not from a nested
            // key.
            UpdateVersion = context.Unpack<DlcUpdateVersion>(info);
        }

        public void OnDeserialized(IPackReadOnly info, ISerializationContext context)
        {
            // Runs after Deserialize, so duplicate filenames in loaded data never reach later
            // lookups or SavePack.
            RemoveConflictsByFilename();
        }

        #endregion

        #region Protected

        protected DlcPackInfo GetPackByName(string name)
        {
            // Returns the first non-null pack whose name is ordinally equal (case-sensitive), or
            // null.
            for (var i = 0; i < packs.size; i++)
            {
                var pack = packs.array[i];
                if (pack == null)
                {
                    continue;
                }

                if (pack.name != name)
                {
                    continue;
                }

                return pack;
            }

            return null;
        }

        protected DlcPackInfo GetPackByFilename(string filename)
        {
            for (var i = 0; i < packs.size; i++)
            {
                var pack = packs.array[i];
                if (pack == null)
                {
                    continue;
                }

                if (pack.Filename != filename)
                {
                    continue;
                }

                return pack;
            }

            return null;
        }

        /// <summary>
        /// убирает пак с таким же filename, если таковой уже присутствует
        /// </summary>
        protected void RemoveConflictsByFilename()
        {
            // Keeps the first pack for each filename; e.g. filenames a, b, a, c leave a, b, c with
            // the earliest a. Later duplicates are set to null, and the list is compacted at the
            // end.
            var hashset = HashSetPool<string>.Lazy.Get();
            for (var i = 0; i < packs.size; i++)
            {
                var pack = packs.array[i];
                if (pack == null)
                {
                    continue;
                }

                if (hashset.Add(pack.Filename))
                {
                    continue;
                }

                packs.array[i] = null;
            }

            packs.RemoveNulls();
        }

        #endregion
    }
}
