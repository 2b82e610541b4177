/*
 * Manages DLC packs stored in a binary pack cache, together with the index file that lists them,
 * kept in the same cache under indexKey. The index loads lazily on first use of Index or
 * GetPackWithFile. Every load or save rebuilds dataPackInfos, the "data" packs picked by
 * versionFlow, which GetPackWithFile searches. MovePack and Clean change the cache and then
 * rewrite the index through SaveIndex. CanKeepPack reads GameInfo.Version, so GameInfo must be set
 * before Clean runs.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.DLC;
using Brineria.Game.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Serialization;

namespace Brineria.ResourceSystem
{
    public class DlcPacksCache
    {
        /// <summary>
        /// Set at the end of OnInitialize; until then Index and GetPackWithFile trigger a load.
        /// </summary>
        protected bool initialized;
        protected DlcPacksFile indexFile;
        protected CacheUri indexKey = new CacheUri(new AssetUri(null, "index", "json"));
        protected IBinaryPackCache<CacheUri> binaryPackCache;
        /// <summary>
        /// Shared by OnIndexUpdate and GetRecentVersions; each call resets it first, so neither
        /// sees the other's submitted index.
        /// </summary>
        protected readonly DlcVersionFlow versionFlow;
        /// <summary>
        /// Rebuilt by OnIndexUpdate after every load or save of the index.
        /// </summary>
        protected readonly DynamicArray<DlcPackInfo> dataPackInfos;

        public DlcPacksCache(IBinaryPackCache<CacheUri> binaryPackCache)
        {
            this.binaryPackCache = binaryPackCache;
            this.versionFlow = new DlcVersionFlow();
            this.dataPackInfos = new DynamicArray<DlcPackInfo>();
        }

        public IDlcGameInfo GameInfo
        {
            get { return versionFlow.info; }
            set { this.versionFlow.info = value; }
        }

        public DlcPacksFile Index
        {
            get
            {
                if (!initialized)
                {
                    OnInitialize();
                }

                return indexFile;
            }
        }

        public bool HasPack(CacheUri key)
        {
            return binaryPackCache.HasPack(key);
        }

        public Fact GetPack(CacheUri key, out BinaryPack pack)
        {
            return binaryPackCache.GetPack(key, out pack);
        }

        public Fact GetPack(DlcPackInfo info, out BinaryPack pack)
        {
            var key = info.GetCacheUri();
            return binaryPackCache.GetPack(key, out pack);
        }

        public Fact MovePack(DlcPackInfo pack, string path, bool overwrite)
        {
            // The pack file is moved into the cache first; only when that succeeds is the index
            // updated and saved, and saving also refreshes dataPackInfos.
            var cachePath = pack.GetCacheUri();
            var fact = binaryPackCache.MovePack(cachePath, path, overwrite, out var realCachePath);
            if (fact.Faulty)
            {
                return fact;
            }

            var files = Index;
            files.SavePack(pack);

            return SaveIndex();
        }

        /// <summary>
        /// для каждого файла DLC можно найти лишь один пак, в котором этот файл находится
        /// через этот метод мы можем найти пак по пути до файла внутри этого пака
        /// </summary>
        public bool GetPackWithFile(AssetUri file, out CacheUri key, out BinaryPack pack)
        {
            if (!initialized)
            {
                OnInitialize();
            }

            // Searches from the end of the list, so a later entry wins over an earlier one holding
            // the same file; packs the cache cannot provide are skipped.
            for (int i = dataPackInfos.size - 1; i >= 0; i--)
            {
                var info = dataPackInfos.array[i];
                key = info.GetCacheUri();

                if (!binaryPackCache.GetPack(key, out pack))
                {
                    continue;
                }

                if (!pack.HasFile(file))
                {
                    continue;
                }

                return true;
            }

            pack = null;
            key = default;
            return false;
        }

        /// <summary>
        /// получает список последних версий DLC-паков
        /// </summary>
        public void GetRecentVersions(System.Collections.Generic.IList<DlcPackInfo> results)
        {
            var index = Index;
            // Unlike in OnIndexUpdate, packType is not set after Reset here.
            versionFlow.Reset();
            versionFlow.Submit(index);
            versionFlow.GetRecentVersions(results);
        }

        public Fact SaveIndex()
        {
            // Returns an error when the index was never loaded; otherwise compacts the null slots
            // that Clean leaves and writes the index as JSON.
            if (indexFile == null)
            {
                return Project.Game.DLC.DlcErrors.ERR_DLC_INDEX_EMPTY;
            }

            indexFile.RemoveNulls();
            return SaveJson(indexKey, indexFile);
        }

        /// <summary>
        /// метод очищает кэш от устаревших паков и битых файлов
        /// </summary>
        public void Clean()
        {
            // подчищаем кэш от битых файлов
            binaryPackCache.Clean();

            // удаление устаревших паков
            var changed = false;
            var files = Index;
            if (files == null || files.IsEmpty)
            {
                return;
            }

            var packs = files.Packs;
            // A pack is dropped when CanKeepPack returns a failing Fact: its slot becomes null and
            // its file is deleted from the cache; the index is saved only if at least one pack was
            // dropped.
            for (int i = 0, cnt = packs.Count; i < cnt; i++)
            {
                var item = packs[i];
                var status = CanKeepPack(item);
                if (status)
                {
                    continue;
                }

                changed = true;
                packs[i] = null;

                var cachePath = item.GetCacheUri();

                // почистить кэш от старья
                binaryPackCache.Delete(cachePath);
            }

            if (!changed)
            {
                return;
            }

            SaveIndex();
        }

        protected void OnInitialize()
        {
            if (indexFile == null)
            {
                indexFile = new DlcPacksFile();
            }

            try
            {
                // Clears entries from any earlier load before Populate fills the same object.
                indexFile.Reset();

                if (binaryPackCache.GetFile(indexKey, out var text))
                {
                    PackJson.Populate(text, indexFile);
                }

                OnIndexUpdate();
            }
            catch (Exception)
            {
                // если index файл битый, лучше ничего не будем в нём хранить
                // дабы в последствии обойтись: совсем без дополнительных ресурсов, только с теми что в билде
                indexFile.Reset();
                OnIndexUpdate();
            }

            // Set even after a failed load, so a broken index is not re-read on every access.
            initialized = true;
        }

        protected void OnDeinitialize()
        {
            // Empties the index and dataPackInfos but leaves initialized set, so no reload
            // follows.
            indexFile.Reset();
            OnIndexUpdate();
        }

        protected Fact CanKeepPack(DlcPackInfo pack)
        {
            // Checks run in order: validation errors (the first is returned), presence of the pack
            // file in the cache, then the version limit against GameInfo.Version; a negative
            // CompareTo means the limit's upper bound lies below the running game version.
            using (var errors = DynamicArray<Fact>.Get())
            {
                pack.Validate(errors);
                if (errors.size > 0)
                {
                    return errors.array[0];
                }
            }

            var cachePath = pack.GetCacheUri();
            if (!binaryPackCache.Exist(cachePath))
            {
                return Project.Game.DLC.DlcErrors.ERR_PACK_DOES_NOT_EXIST;
            }

            var currVersion = GameInfo.Version;
            var n = pack.versionLimit.CompareTo(currVersion);
            if (n < 0)
            {
                return "DLC pack version upper bound is lower than game version";
            }

            return Fact.OK;
        }

        protected void OnIndexUpdate()
        {
            dataPackInfos.Clear();

            versionFlow.Reset();
            // Only packs of type "data" are kept for file lookups in GetPackWithFile.
            versionFlow.packType = "data";
            versionFlow.Submit(indexFile);
            versionFlow.GetPacks(dataPackInfos);
        }

        protected Fact SaveJson(CacheUri key, ISerializeable serializable, bool overwrite = true)
        {
            // After a successful write, dataPackInfos is rebuilt from indexFile; on failure the
            // error is returned and the list is left as it was.
            var json = PackJson.ToJson(serializable);
            var fact = binaryPackCache.SaveFile(key, json, overwrite);
            if (fact.Faulty)
            {
                return fact;
            }

            OnIndexUpdate();
            return Fact.OK;
        }
    }
}
