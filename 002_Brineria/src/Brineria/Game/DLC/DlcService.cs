/*
 * Manages downloadable content packs: it fetches the remote pack list for the current deploy
 * environment, works out which pack versions are missing from the local cache, downloads them and
 * moves them into that cache. Inject must run first, because it hands the injected game info to
 * the version flow and to both caches, and the version flow filters packs by that info. The list
 * arrives through DownloadConfig and OnConfigDownloaded. OnReceiveLatestConfiguration then merges
 * it into the local index, and DownloadMissingPacks, DownloadPack and PackDownloadCompleted fetch
 * and store each chosen pack. The latest list request is kept in one field, which FetchRemote,
 * RefreshRemote and LatestPacks share.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Brineria.MVCS;
using Brineria.Serialization.Json;
using UnityEngine;
using Brineria;
using Brineria.ResourceSystem;
using Project.Game.DLC;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Serialization;
using BRARIMEX.ServiceLocation;
using System.Collections;
using BRARIMEX.IO;

namespace Brineria.Game.DLC
{
    public class DlcService : IInjectable, IService
    {
        protected string platform;
        protected DeployEnvironment deployEnv;
        /// <summary>
        /// Its result is null when the download or the parse failed, because RefreshRemote turns
        /// errors into a null list.
        /// </summary>
        protected IFuture<DlcPacksFile> latestsPacksRequest;

        /// <summary>
        /// Local cache that downloaded packs are moved into; its index is submitted alongside the
        /// remote list when packs are selected.
        /// </summary>
        protected readonly DlcPacksCache dlcPacks;
        /// <summary>
        /// Reads packs from the "xml/packs" resource location. Within this class it only receives
        /// the game info and is exposed through EmbeddedPacks.
        /// </summary>
        protected readonly DlcPacksCache embeddedPacks;
        protected readonly DlcVersionFlow versionFlow;

        public DlcService()
        {
            deployEnv = GameEnv.DeployEnv;
            platform = GameEnv.ApplicationPlatform;
            versionFlow = new DlcVersionFlow();

            var cacheFactory = AssetCacheSystem.CacheFactory;
            dlcPacks = new DlcPacksCache(cacheFactory.GetPackCache<CacheUri>(ResourceUtility.DefaultPacksCachePath));
            embeddedPacks = new DlcPacksCache(cacheFactory.GetPackCache<CacheUri>(new AssetUrl("res", null, "xml/packs", null, null, null)));
        }

        public string Platform
        {
            get { return platform; }
        }

        public Brineria.DeployEnvironment DeployEnv
        {
            get { return deployEnv; }
        }

        // Current local DLC cache:
        public DlcPacksCache DlcPacks
        {
            get { return dlcPacks; }
        }

        public DlcPacksCache EmbeddedPacks
        {
            get { return embeddedPacks; }
        }

        public DlcPacksFile LatestPacks
        {
            get
            {
                // Returns null while the request is missing, running or rejected; a resolved
                // request can still carry null after a failed download.
                return Promise.IsResolved(latestsPacksRequest)
                    ? latestsPacksRequest.Result
                    : null;
            }
        }

        public void Inject(IContext context)
        {
            // Fills versionFlow.info first, so the same instance can then be handed to both
            // caches.
            context.AutoWire(ref versionFlow.info);

            dlcPacks.GameInfo = versionFlow.info;
            embeddedPacks.GameInfo = versionFlow.info;
        }

        public IFuture<DlcPacksFile> FetchRemote(bool async = true)
        {
            // Reuses a running or finished request, so repeated calls download the list once;
            // RefreshRemote forces a new download.
            if (Promise.IsBusyOrResolved(latestsPacksRequest))
            {
                return latestsPacksRequest;
            }

            return RefreshRemote(async);
        }

        public IFuture<DlcPacksFile> RefreshRemote(bool async = true)
        {
            // Only a running request is reused; a finished one is replaced by a new download.
            if (Promise.IsPending(latestsPacksRequest))
            {
                return latestsPacksRequest;
            }

            // CatchThen maps any failure to a null list, so later steps see a null config instead
            // of a rejection and reject it themselves.
            latestsPacksRequest = DownloadConfig(async)
                .CatchThen(error => { return (DlcPacksFile)null; });

            return latestsPacksRequest;
        }

        public IFuture<DlcPacksFile> DownloadConfig(bool async = true)
        {
            var url = GetPacksUrl();

            // The start event is emitted inside this scope, so its listeners can read the URL set
            // for it.
            using (DlcEvent.UseConfigDownloadStartParams(url))
            {
                DlcEvent.CONFIG_DOWNLOAD_START.Emit();
            }

            // OnConfigDownloaded produces the parsed list and also emits the done event.
            return WebRequestUtility.DownloadString(url, async, 2000)
                .Tap(json =>
                {
                    ResourceLog.Debug(XLog.Message(
                        "DlcService#DownloadConfig[{0}] had received downloaded string!",
                        json));
                })
                .Transform(OnConfigDownloaded);
        }

        public IFuture DownloadLatestPacks()
        {
            // Starts a fresh list download unless one is already running, then merges the list and
            // fetches what is missing.
            var config = RefreshRemote();
            return config.Then(OnReceiveLatestConfiguration);
        }

        public void SelectPacksToDownload(DlcPacksFile config, IList<DlcPackInfo> results)
        {
            try
            {
                // Downloading missing packs:
                versionFlow.Reset();
                // The local index is submitted before the remote list so that both compete for
                // each pack name; a version present only in the local index can still be picked,
                // and is then dropped below because it is already cached.
                versionFlow.Submit(dlcPacks.Index);
                versionFlow.Submit(config);

                using (var recentPacks = DynamicArray<DlcPackInfo>.Get())
                {
                    // Yields one pack per name: the entry that Peek returns from that name's list,
                    // which Submit keeps sorted by unix time.
                    versionFlow.GetRecentVersions(recentPacks);

                    for (int i = 0; i < recentPacks.size; i++)
                    {
                        var pack = recentPacks.array[i];
                        CacheUri packUri = pack.GetCacheUri();

                        // Skips packs already cached under the same cache URI. Nothing is cleared
                        // from results beforehand, so the list only grows.
                        if (dlcPacks.HasPack(packUri)) continue;

                        results.Add(pack);
                    }
                }
            }
            finally
            {
                // Resetting again drops the submitted packs, so the flow keeps no per-call packs
                // between selections.
                versionFlow.Reset();
            }
        }

        public void SelectPacksToDownload(DlcPacksFile config, DlcDownloadOptions options, IList<DlcPackInfo> results)
        {
            // A pack's own download type is not supported yet, so every pack counts as mandatory.
            if (options.downloadType != DlcDownloadType.Mandatory) return;
            SelectPacksToDownload(config, results);
        }

        public bool HasPacksToDownload(DlcPacksFile config, DlcDownloadOptions options)
        {
            // A null or empty list means there is nothing to download, and the cache is not
            // consulted.
            if (config == null || config.IsEmpty) return false;
            using (var packs = DynamicArray<DlcPackInfo>.Get())
            {
                SelectPacksToDownload(config, options, packs);
                return packs.size > 0;
            }
        }

        public IFuture DownloadPacks(DlcDownloadOptions options)
        {
            return FetchRemote().Then(config => DownloadPacks(config, options));
        }

        public IFuture DownloadPacks(DlcPacksFile config, DlcDownloadOptions options)
        {
            if (config == null || config.IsEmpty)
            {
                // This is also reached when FetchRemote resolved to null after a failed download.
                return Promise.Reject("DLC config is null or empty!");
            }

            using (var packs = DynamicArray<DlcPackInfo>.Get())
            {
                SelectPacksToDownload(config, options, packs);
                return DownloadPacks(config, packs, options);
            }
        }

        /// <summary>
        /// Copies the packs, so the caller may return a pooled list at once.
        /// </summary>
        public IFuture DownloadPacks(DlcPacksFile config, IList<DlcPackInfo> packs, DlcDownloadOptions options)
        {
            var toDownload = new List<DlcPackInfo>(packs);
            // Promise.Each hands the packs one by one to DownloadPack, and the same config
            // supplies their URLs.
            return Promise.Each(toDownload, (pack, index, count) => DownloadPack(config, pack));
        }

        public IFuture DownloadAllPacks(DlcPacksFile config, string output, bool async = true)
        {
            if (config == null || config.IsEmpty)
            {
                return Promise.Reject("Packs configuration is empty!");
            }

            // Downloads every pack in the list straight into output, bypassing the cache and the
            // version filter, and starts all downloads before waiting on any of them.
            var packs = config.Packs;
            using (var futures = DynamicArray<IFuture>.Get())
            {
                for (int i = 0, n = packs.Count; i < n; i++)
                {
                    DlcPackInfo pack = packs[i];
                    string packUrl = config.GetPackUrl(pack);
                    string filepath = FileUtility.PathCombine(output, pack.Filename);
                    var future = WebRequestUtility.DownloadFile(packUrl, filepath, async);
                    future.Tap(x =>
                        {
                            UnityEngine.Debug.Log("Pack download complete: " + x);
                        });

                    futures.Add(future);
                }

                // Settles through Promise.All over every file download started above.
                return Promise.All(futures);
            }
        }

        public void CleanCache()
        {
            dlcPacks.Clean();
        }

        public string GetPacksBaseUrl()
        {
            // Uses the environment captured at construction.
            return GetPacksBaseUrl(deployEnv);
        }

        public string GetPacksBaseUrl(DeployEnvironment env)
        {
            // Local points at a development server, Development, Integration and QA share one
            // list, and Stage and Live share another. None and any other value give null, which
            // GetPacksUrl passes on.
            switch (env)
            {
                // For convenience of debugging on a local machine, access the custom dev environment
                case DeployEnvironment.Local:
                    return "http://packs-dev.example/PM/Packages_Latest/latest.json";

                case DeployEnvironment.Development:
                case DeployEnvironment.Integration:
                case DeployEnvironment.QA:
                    return "https://dlc-cdn.example/latest_d.json";

                case DeployEnvironment.Stage:
                case DeployEnvironment.Live:
                    return "https://dlc-cdn.example/latest_new.json";

                default:
                    // None / Other unknown environment
                    return null;
            }
        }

        private string GetPacksUrl()
        {
            var url = GetPacksBaseUrl();
            if (url == null)
            {
                return null;
            }

            using (var writer = MemoryWriter.Get())
            {
                writer.Write(url);
                // The Stopwatch tick count gives each request a different query string, for
                // example base followed by "?time=" and the ticks.
                writer.Write("?time=");
                writer.Write(Stopwatch.GetTimestamp());
                return writer.ToString();
            }
        }

        private IFuture OnReceiveLatestConfiguration(DlcPacksFile config)
        {
            try
            {
                var local = dlcPacks.Index;
                // Merges the remote list into the local index and saves it before any pack is
                // fetched.
                local.ModifyPacks(config);
                dlcPacks.SaveIndex();

                ResourceLog.Connection(XLog.Message(
                    "DlcService#OnReceiveLatestConfiguration[{0}] index dlc file saved!",
                    DeployEnv));

                DlcEvent.CONFIG_SAVED.Emit(dlcPacks.Index);
            }
            catch (System.Exception e)
            {
                // Failures while merging or saving are only logged, so missing packs are still
                // downloaded afterwards.
                ResourceLog.Exception(e);
            }

            return DownloadMissingPacks(config);
        }

        private IFuture DownloadMissingPacks(DlcPacksFile config)
        {
            // A failed list download arrives here as null and becomes a rejection.
            if (config == null || config.IsEmpty)
            {
                return Promise.Reject("DLC config is null or empty!");
            }

            using (var toDownload = DynamicArray<DlcPackInfo>.Get())
            {
                ResourceLog.Debug(XLog.Message(
                    "DlcService#DownloadMissingPacks[{0}]: Entering",
                    DeployEnv));

                // Selection goes through the two-argument overload, so no download-type filter
                // applies on this path.
                SelectPacksToDownload(config, toDownload);

                ResourceLog.Debug(XLog.Message(
                    "DlcService#DownloadMissingPacks[{0}]: SelectPacksToDownload({1})",
                    DeployEnv,
                    toDownload.size));

                return Promise.Each(
                    toDownload,
                    (pack, index, count) => DownloadPack(config, pack));
            }
        }

        private IFuture DownloadPack(DlcPacksFile config, DlcPackInfo pack, bool async = true)
        {
            CacheUri packUri = pack.GetCacheUri();
            // The start event fires once per pack, before its URL is built.
            DlcEvent.PACK_DOWNLOAD_START.Emit(pack);

            ResourceLog.Connection(XLog.Message(
                "DlcService#DownloadMissingPacks[{0}]: Downloading pack = {1}",
                DeployEnv,
                packUri));

            string packUrl = config.GetPackUrl(pack);

            // On success the downloaded file is moved into the cache. The empty Catch handles a
            // failed download here, so the failure does not propagate through the returned future.
            return WebRequestUtility.DownloadFile(packUrl, async)
                .Tap(file =>
                {
                    ResourceLog.Connection(XLog.Message(
                        "DlcService#DownloadMissingPacks[{0}] Download Completed! pack = {1}, file = {2}",
                        DeployEnv,
                        packUri,
                        file));

                    PackDownloadCompleted(pack, file);
                })
                .Catch(e => { });
        }

        private DlcPacksFile OnConfigDownloaded(string json)
        {
            ResourceLog.Debug(XLog.Message(
                "DlcService#OnConfigDownloaded[{0}] parsing Downloaded json = \n{1}",
                DeployEnv,
                json));

            // PackJson does the parsing, and the done event carries the parsed list, which may be
            // used before it is returned.
            var result = PackJson.ToObject<DlcPacksFile>(json);
            DlcEvent.CONFIG_DOWNLOAD_DONE.Emit(result);

            return result;
        }

        private void PackDownloadCompleted(DlcPackInfo info, string filename)
        {
            CacheUri packUri = info.GetCacheUri();
            DlcEvent.PACK_DOWNLOAD_DONE.Emit(info);

            // After download completed
            Fact added = dlcPacks.MovePack(info, filename, true);
            if (!added)
            {
                ResourceLog.Error(XLog.Message(
                    "DlcService#PackDownloadCompleted[{0}] : Failed to move file to the target location! Cached = {1}, Pack = {2}, File = {3}",
                    DeployEnv,
                    added,
                    packUri,
                    filename));

                return;
            }

            ResourceLog.Debug(XLog.Message(
                "DlcService#PackDownloadCompleted[{0}] : Moved file to cache! Cached = {1}, Pack = {2}, File = {3}",
                DeployEnv,
                added,
                packUri,
                filename));
        }
    }
}
