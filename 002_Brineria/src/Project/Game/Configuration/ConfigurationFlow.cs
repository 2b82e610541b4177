/*
 * Gathers content configurations for an IConfigurator from several sources and records which
 * source supplied each config ID and culture. Callers first fill the include and exclude sets
 * through UseConfig, UseConfigs, UseAllConfigs, UseFile and Exclude, then call Run. Run chains
 * four passes in order: remote text sources, embedded DLC packs, local text sources and downloaded
 * DLC packs, and then checks that every required include was loaded. Text sources and embedded
 * packs put their keys into basis, and the later embedded and local passes skip those keys.
 * Downloaded packs go into patches and are applied on top. Pack and patch events are queued in
 * eventQueue and can be flushed to a dispatcher when the run completes.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;
using BRARIMEX.Serialization;
using BRARIMEX.Runtime.Serialization;
using Brineria.Data;
using Brineria.Game.Config;
using Brineria.Game.DLC;
using Brineria.Game.ResourceSystem;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Project.Game.DLC;

namespace Project.Game.Configuration
{
    public class ConfigurationFlow : IDisposable
    {
        //---------------------------------------------------------------------
        // Types
        //---------------------------------------------------------------------

        public struct ConfigKey
        {
            /// <summary>
            /// Identifies one config file. A null culture means the culture-neutral variant. In the
            /// include and exclude sets a null culture also matches every culture of that config
            /// ID, through the fallback in IsIncluded and IsExcluded.
            /// </summary>
            public ContentConfigID configID;
            public Culture         culture;

            //-----------------------------------------------------------------
            // Constructor
            //-----------------------------------------------------------------

            public ConfigKey(ContentConfigID configID, Culture culture)
            {
                this.configID = configID;
                this.culture  = culture;
            }

            //-----------------------------------------------------------------
            // Methods
            //-----------------------------------------------------------------

            public override string ToString() => string.Format("{0} {1}", configID, culture);

            //-----------------------------------------------------------------
            // Class
            //-----------------------------------------------------------------

            public sealed class Equality : IEqualityComparer<ConfigKey>
            {
                public static readonly Equality Default = new Equality();

                /// <summary>
                /// The culture comparison resolves to the static object.Equals. Two null cultures
                /// are equal, and a null culture never equals a non-null one.
                /// </summary>
                public bool Equals(ConfigKey x, ConfigKey y) => x.configID == y.configID && Equals(x.culture, y.culture);
                public int GetHashCode(ConfigKey x)
                {
                    // The hash starts from the config ID's integer value and mixes in the culture
                    // hash only when a culture is set. For example, an ID with value 3 and no
                    // culture hashes to 3, so culture-neutral keys of different IDs get different
                    // hashes.
                    int result = (int)x.configID;
                    if (x.culture != null) { result = (result * 31) ^ x.culture.GetHashCode(); }
                    return result;
                }
            }
        }

        //---------------------------------------------------------------------
        // Fields
        //---------------------------------------------------------------------

        protected static readonly IList<ContentConfigID> ListOfConfigTypes;

        protected readonly DlcService       dlcService;
        protected readonly CultureService   cultureService;
        protected readonly XmlDataConfig    xmlDataConfig;
        protected readonly IConfigurator    configurator;
        /// <summary>
        /// Comes from ContentConfigService.ConfigMap at construction. It supplies the filename,
        /// optional flag and text data source factory for each config ID.
        /// </summary>
        protected readonly ContentConfigMap configMap;

        /// <summary>
        /// Holds keys loaded from a text source or an embedded pack. Once a key is here, later
        /// embedded packs and the local pass skip it.
        /// </summary>
        protected readonly HashSet<ConfigKey>     basis;
        /// <summary>
        /// Holds keys applied from downloaded packs. These keys block no pass, but they count as
        /// loaded in ValidateConfigurationSuccess.
        /// </summary>
        protected readonly HashSet<ConfigKey>     patches;
        /// <summary>
        /// Exclusions are checked in every pass and take precedence over includes.
        /// </summary>
        protected readonly HashSet<ConfigKey>     excludes;
        /// <summary>
        /// Each pass reads this set when it runs, so a key added after a pass has finished is not
        /// seen by that pass.
        /// </summary>
        protected readonly HashSet<ConfigKey>     includes;
        /// <summary>
        /// Stores the cache URIs of packs already announced, so PACK_APPLIED is emitted once per
        /// pack even when several of its files are used.
        /// </summary>
        protected readonly HashSet<CacheUri>      uniquePacks;
        /// <summary>
        /// A single pack object that GetTokens rebuilds for each data source.
        /// </summary>
        protected readonly IPackObject            tokens;

        /// <summary>
        /// When true, OnComplete flushes the queued events to Brineria.MVCS.Domain.App.
        /// </summary>
        public bool autoFlushEvents;
        /// <summary>
        /// OnBeforeRun creates this queue only if it is still null, so a caller can assign its own
        /// queue before Run.
        /// </summary>
        public EventDispatchQueue eventQueue;

        //---------------------------------------------------------------------
        // Constructor
        //---------------------------------------------------------------------

        public ConfigurationFlow(IConfigurator configurator, DlcService dlcService, CultureService cultureService, XmlDataConfig xmlDataConfig)
        {
            this.configurator  = configurator;
            this.dlcService    = dlcService;
            this.cultureService = cultureService;
            this.xmlDataConfig = xmlDataConfig;

            tokens       = new PackList();
            configMap    = ContentConfigService.ConfigMap;
            // Every key set uses ConfigKey.Equality, so culture matching follows its null rules.
            basis        = new HashSet<ConfigKey>(ConfigKey.Equality.Default);
            patches      = new HashSet<ConfigKey>(ConfigKey.Equality.Default);
            excludes     = new HashSet<ConfigKey>(ConfigKey.Equality.Default);
            includes     = new HashSet<ConfigKey>(ConfigKey.Equality.Default);
            uniquePacks  = new HashSet<CacheUri>(CacheUriEquality.Default);
        }

        static ConfigurationFlow()
        {
            // Builds the list used by UseAllConfigs: every ID counting up from Decors while its
            // integer value stays below 45. The range therefore depends on where Decors sits in
            // the enum.
            ListOfConfigTypes = new DynamicArray<ContentConfigID>();
            for (ContentConfigID configID = ContentConfigID.Decors; (int)configID < 45; configID++)
            {
                ListOfConfigTypes.Add(configID);
            }
        }

        //---------------------------------------------------------------------
        // Properties
        //---------------------------------------------------------------------

        public IConfigurator Configurator => configurator;

        //---------------------------------------------------------------------
        // Methods
        //---------------------------------------------------------------------

        public void Exclude(ContentConfigID configID)
        {
            // A null culture excludes the config ID in every culture, because IsExcluded falls
            // back to the culture-less key.
            var key = new ConfigKey(configID, null);
            excludes.Add(key);
        }

        public void Exclude(ContentConfigID configID, Culture culture)
        {
            var key = new ConfigKey(configID, culture);
            excludes.Add(key);
        }

        public void UseAllConfigs() => UseConfigs(ListOfConfigTypes);

        public void UseConfigs(IList<ContentConfigID> configs)
        {
            // Adds only culture-neutral keys, which match every culture through IsIncluded's
            // fallback.
            for (int i = 0, n = configs.Count; i < n; i++)
            {
                var configID = configs[i];
                var key = new ConfigKey(configID, null);
                includes.Add(key);
            }
        }

        public void UseConfig(ContentConfigID configID)
        {
            includes.Add(new ConfigKey(configID, null));
        }

        public void UseConfig(ContentConfigID configID, Culture culture)
        {
            includes.Add(new ConfigKey(configID, culture));
        }

        public void UseFile(string filename)
        {
            ContentConfigID configID;
            Culture culture;
            // Parses the name into a config ID and culture. For example, Decors-en resolves to the
            // Decors config with the culture for en, provided the map knows a Decors filename.
            // Unknown names or cultures throw ArgumentException, and the message carries the text
            // of the failing Fact.
            var uri = AssetUri.Parse(filename);
            var result = ResolveConfigByUri(uri, out configID, out culture);
            if (result.Faulty) { throw new ArgumentException("Unable to resolve config ID or culture for filename: " + filename + " Error: " + (string)result); }
            includes.Add(new ConfigKey(configID, culture));
        }

        public bool IsIncluded(ContentConfigID configID, Culture culture = null)
        {
            // Tries the exact key first, then the culture-less key. With Decors included without a
            // culture, IsIncluded(Decors, en) is true. Including only (Decors, en) leaves
            // IsIncluded(Decors) false.
            var key = new ConfigKey(configID, culture);
            if (includes.Contains(key))
            {
                return true;
            }

            key.culture = null;
            if (includes.Contains(key))
            {
                return true;
            }

            return false;
        }

        public bool IsExcluded(ContentConfigID configID, Culture culture = null)
        {
            // Uses the same two-step lookup as IsIncluded, so a culture-less exclude covers every
            // culture.
            var key = new ConfigKey(configID, culture);
            if (excludes.Contains(key))
            {
                return true;
            }

            key.culture = null;
            if (excludes.Contains(key))
            {
                return true;
            }

            return false;
        }

        public IFuture Run(bool async)
        {
            // Must run first so that eventQueue exists before any pass emits events.
            OnBeforeRun();

            IFuture flow = Promise.Resolve();
            // The order sets precedence. Remote text sources fill basis first, so embedded packs
            // are refused for those keys. Embedded keys then enter basis and are skipped by the
            // local pass. Downloaded packs are applied last, whatever basis holds.
            flow = flow.Then(() => ProcessDataSourceType(ConfigSourceType.Remote, async));
            flow = flow.Then(() => ProcessEmbedded(async));
            flow = flow.Then(() => ProcessDataSourceType(ConfigSourceType.Local, async));
            flow = flow.Then(() => ProcessDownloaded(async));
            // Runs after all four passes, so a key counts as loaded if any pass put it into basis
            // or patches.
            flow = flow.Then(() => ValidateConfigurationSuccess());
            // OnComplete is attached through Promise.Tap. That is where the configurator's
            // Complete is called and, with autoFlushEvents set, where queued events are
            // dispatched.
            flow = Promise.Tap(flow, OnComplete);

            return flow;
        }

        public void FlushEvents(IEventDispatcher dispatcher)
        {
            // Needs eventQueue to be set. It stays null until OnBeforeRun runs or the caller
            // assigns a queue.
            eventQueue.Flush(dispatcher);
        }

        protected void OnBeforeRun()
        {
            if (eventQueue == null)
            {
                eventQueue = new EventDispatchQueue();
            }
        }

        protected IFuture ValidateConfigurationSuccess()
        {
            // Collects the includes that no pass loaded. A key is let through if it is in basis or
            // patches, if it is excluded (a culture-less exclude included), or if configMap
            // reports its ID as optional, which also covers IDs configMap does not know.
            using (var includesNotLoaded = DynamicArray<ConfigKey>.Get())
            {
                foreach (var key in includes)
                {
                    // Basis wins
                    if (basis.Contains(key))
                    {
                        continue;
                    }
                    else if (patches.Contains(key))
                    {
                        continue;
                    }
                    else if (IsExcluded(key.configID, key.culture))
                    {
                        continue;
                    }
                    else if (configMap.IsOptional(key.configID))
                    {
                        continue;
                    }

                    includesNotLoaded.Add(key);
                }

                // With nothing missing the flow resolves. Otherwise it rejects with one message
                // that lists each missing key through ConfigKey.ToString, as ID and culture
                // separated by a space, with keys separated by commas.
                if (includesNotLoaded.size < 1)
                {
                    return Promise.Resolve();
                }

                using (var buffer = MemoryWriter.Get())
                {
                    buffer.Write("Unable to load provided configurations from any source: ");
                    for (int i = 0; i < includesNotLoaded.size; i++)
                    {
                        var key = includesNotLoaded.array[i];
                        if (i > 0) { buffer.Write(", "); }

                        buffer.Write(key.ToString());
                    }

                    return Promise.Reject(buffer.ToString());
                }
            }
        }

        protected void OnComplete()
        {
            // Complete lets a deferred configurator apply its queue before any events are flushed.
            configurator.Complete();
            if (autoFlushEvents) { FlushEvents(Brineria.MVCS.Domain.App); }
        }

        //----------------------------

        protected Fact ResolveConfigByUri(AssetUri uri, out ContentConfigID configID, out Culture culture)
        {
            // Only uri.filename is parsed; directory and extension are ignored. The same name
            // therefore resolves the same way from any pack folder.
            if (!uri.HasFilename())
            {
                configID = ContentConfigID.None;
                culture = null;
                return "filename is empty!";
            }

            // simple name
            //      Decors.xml

            // with culture name
            //      Decors-en.xml
            //      Decors-en-US.xml

            int dashCount = 0;
            int length    = uri.filename.Length;
            int lastDash  = -1;
            int lastDash2 = -1;

            // Only a dash at the third- or fourth-last character counts as the culture separator,
            // which leaves a final segment of two or three letters. For Decors-en-US the length is
            // 12, so positions 9 and 8 are searched, and the dash at 9 is found.
            if (length > 3) { lastDash = uri.filename.LastIndexOf('-', length - 3, 2); }
            if (lastDash > 0)
            {
                // The second dash can be anywhere before the first. For Decors-en-US it is found
                // at 6.
                lastDash2 = uri.filename.LastIndexOf('-', lastDash - 1);
            }

            // A dash at index 0 is not counted.
            if (lastDash  > 0) { dashCount++; }
            if (lastDash2 > 0) { dashCount++; }

            string filename;
            string countryCode;
            string languageCode;
            switch (dashCount)
            {
                default: throw new InvalidOperationException();
                case 0:
                    filename     = uri.filename;
                    countryCode  = null;
                    languageCode = null;
                    break;
                // Decors-en gives the base Decors, and en is passed as ResolveCulture's language
                // argument with no country.
                case 1:
                    filename     = uri.filename.Substring(0, lastDash);
                    countryCode  = uri.filename.Substring(lastDash + 1);
                    languageCode = null;
                    break;
                // Decors-en-US gives the base Decors. The middle segment en and the last segment
                // US are passed to ResolveCulture, in that order, as its language and country
                // arguments.
                case 2:
                    filename     = uri.filename.Substring(0, lastDash2);
                    countryCode  = uri.filename.Substring(lastDash2 + 1, lastDash - lastDash2 - 1);
                    languageCode = uri.filename.Substring(lastDash + 1);
                    break;
            }

            return ResolveCulture(filename, countryCode, languageCode, out configID, out culture);
        }

        private Fact ResolveCulture(string filename, string language, string country, out ContentConfigID configID, out Culture culture)
        {
            ConfigInfo info;
            // The base name must map to a config through configMap, which tries an exact
            // case-insensitive match and then a prefix match.
            if (!configMap.GetInfoByFilename(filename, out info))
            {
                configID = ContentConfigID.None;
                culture  = null;
                return "Unable to resolve type of config!";
            }

            configID = info.configID;
            // With neither segment present, the result is the culture-neutral key with Fact.OK.
            if (string.IsNullOrEmpty(language) && string.IsNullOrEmpty(country))
            {
                culture = null;
                return Fact.OK;
            }

            // An unknown culture still leaves configID set but returns a failing Fact, so callers
            // that check the result drop the file.
            culture = cultureService.GetCulture(language, country);
            if (culture == null)
            {
                return "Unable to resolve culture!";
            }

            return Fact.OK;
        }

        /// <summary>
        /// Embedded packs pass isEmbedded true. Each key is therefore taken from the first pack
        /// that has it, and it is refused if a text source already loaded it.
        /// </summary>
        protected IFuture ProcessEmbedded(bool async)
        {
            var cache = dlcService.EmbeddedPacks;
            return ProcessCachePacksByIncludes(cache, async, true);
        }

        /// <summary>
        /// With isEmbedded false, every downloaded pack that contains the file is applied in pack
        /// order, even for keys already in basis.
        /// </summary>
        protected IFuture ProcessDownloaded(bool async)
        {
            var cache = dlcService.DlcPacks;
            return ProcessCachePacksByIncludes(cache, async, isEmbedded: false);
        }

        /// <summary>
        /// Scans packs by the files they contain rather than by includes. For the most recent
        /// version of each pack, in DlcPackInfoByOrder order, it lists the XML files under the
        /// pack's XML directory and passes them to ProcessXmlPatches. A pack that cannot be opened
        /// or has no known directory is skipped.
        /// </summary>
        protected IFuture ProcessCachePacksFiles(DlcPacksCache cache, bool async, bool isEmbedded)
        {
            using (var packs = DynamicArray<DlcPackInfo>.Get())
            using (var results = DynamicArray<AssetUri>.Get())
            {
                cache.GetRecentVersions(packs);
                packs.Sort(DlcPackInfoByOrder.Default);
                for (int i = 0; i < packs.size; i++)
                {
                    // results is reused across packs, so it is cleared before each listing.
                    results.Clear();

                    BinaryPack binaryPack;
                    var info = packs.array[i];
                    var result = GetPackXmls(cache, info, results, out binaryPack);
                    if (result.Faulty)
                    {
                        continue;
                    }

                    // Only apply once package files found
                    ProcessXmlPatches(info, binaryPack, results, isEmbedded);
                }
            }

            // All work here is synchronous, and the returned promise is already resolved.
            return Promise.Resolve();
        }

        /// <summary>
        /// Keys form the outer loop and packs the inner loop, so for one key the packs are tried in
        /// DlcPackInfoByOrder order. userGroup picks the folder for data packs.
        /// </summary>
        protected IFuture ProcessCachePacksByIncludes(DlcPacksCache cache, bool async, bool isEmbedded)
        {
            int userGroup = cache.GameInfo.UserGroup;

            using (var packs = DynamicArray<DlcPackInfo>.Get())
            {
                cache.GetRecentVersions(packs);
                packs.Sort(DlcPackInfoByOrder.Default);

                // With no packs, the key loop is skipped entirely.
                if (packs.size < 1)
                {
                    return Promise.Resolve();
                }

                foreach (var key in includes)
                {
                    var configID = key.configID;
                    var culture  = key.culture;
                    if (IsExcluded(configID, culture))
                    {
                        continue;
                    }

                    AssetUri uri;
                    // Builds the expected filename with the xml extension. A culture-neutral key
                    // looks for the bare name such as Decors, while a key with a culture appends a
                    // dash and the culture's Name.
                    var result = GetNameOfXmlFile(key, out uri);
                    if (result.Faulty)
                    {
                        continue;
                    }

                    for (int i = 0; i < packs.size; i++)
                    {
                        BinaryPack binaryPack;
                        var info = packs.array[i];
                        // The directory is rewritten for each pack, because pack type and user
                        // group decide the folder.
                        result = GetXmlFileDirectoryName(info, userGroup, out uri.directory);
                        if (result.Faulty)
                        {
                            continue;
                        }

                        result = cache.GetPack(info, out binaryPack);
                        if (result.Faulty)
                        {
                            continue;
                        }

                        if (!binaryPack.HasFile(uri))
                        {
                            continue;
                        }

                        // For embedded packs, the first pack that succeeds adds the key to basis
                        // inside NotifyUseOfXmlPatch. This check then refuses the same key in
                        // every later embedded pack.
                        if (!CanUseXmlPatch(key, isEmbedded))
                        {
                            continue;
                        }

                        // The configurator receives the pack and path, not file content. Events
                        // for this use are queued right after.
                        configurator.UseConfig(key.configID, key.culture, binaryPack, uri);
                        NotifyUseOfXmlPatch(key, info, uri, isEmbedded);
                    }
                }
            }

            return Promise.Resolve();
        }

        protected Fact GetPackXmls(DlcPacksCache cache, DlcPackInfo info, IList<AssetUri> results, out BinaryPack binaryPack)
        {
            // Fails when the pack cannot be opened or its directory is unknown. Otherwise it
            // appends to results every file whose path starts with the directory and a slash, for
            // example _XML_/, without clearing results first.
            if (!cache.GetPack(info, out binaryPack))
            {
                return "Unable to find pack for specified pack info";
            }

            var userGroup = cache.GameInfo.UserGroup;
            string filenameDirectory;
            var result = GetXmlFileDirectoryName(info, userGroup, out filenameDirectory);
            if (result.Faulty)
            {
                return result;
            }

            using (var fileBuffer = MemoryWriter.Get())
            {
                fileBuffer.Write(filenameDirectory);
                fileBuffer.Write('/');

                binaryPack.GetFilesStartsWith(fileBuffer, results);

                return Fact.OK;
            }
        }

        /// <summary>
        /// An xml pack always uses _XML_. A data pack chooses by user group: 0 gives _XML_ and 1
        /// gives _XML_ALT_. Any other group or pack type fails and leaves value null.
        /// </summary>
        protected Fact GetXmlFileDirectoryName(DlcPackInfo info, int userGroup, out string value)
        {
            if (info.IsPackType("xml"))
            {
                value = "_XML_";
                return Fact.OK;
            }
            else if (info.IsPackType("data"))
            {
                switch (userGroup)
                {
                    case 0: value = "_XML_"; return Fact.OK;
                    case 1: value = "_XML_ALT_"; return Fact.OK;
                    default:
                        value = null;
                        return "User group is out of range of known values!";
                }
            }

            value = null;
            return "Pack type is out of range of known values.";
        }

        protected Fact GetNameOfXmlFile(ConfigKey key, out AssetUri uri)
        {
            // uri starts from default, so its directory is unset; callers fill the directory per
            // pack. An unknown config ID fails.
            uri = default(AssetUri);

            ConfigInfo info;
            if (!configMap.GetInfo(key.configID, out info))
            {
                return "Unable to find configuration info for provided config type.";
            }

            uri.filename = info.filename;
            uri.extension = "xml";

            if (key.culture != null)
            {
                // Mirrors the suffix parsing in ResolveConfigByUri. For example, Decors with a
                // culture whose Name is en-US becomes Decors-en-US.
                uri.filename = uri.filename + "-" + key.culture.Name;
            }

            return Fact.OK;
        }

        protected void ProcessXmlPatches(DlcPackInfo info, BinaryPack binaryPack, IList<AssetUri> files, bool isEmbedded)
        {
            // Each file must resolve to a known config and culture, be included (exactly or
            // culture-neutrally) and not be excluded before it is used.
            for (int i = 0, n = files.Count; i < n; i++)
            {
                var uri = files[i];

                // Resolve the file uri to a config id and optional culture info
                Culture culture;
                ContentConfigID configID;
                // A failing Fact converts to false here, so a file with an unresolvable name is
                // skipped silently.
                if (!ResolveConfigByUri(uri, out configID, out culture)) { continue; }

                // Is it one of requested configs to be included?
                if (!IsIncluded(configID, culture)) { continue; }

                // Is it one of requested configs to be excluded?
                if (IsExcluded(configID, culture)) { continue; }

                var key = new ConfigKey(configID, culture);
                if (!CanUseXmlPatch(key, isEmbedded))
                {
                    continue;
                }

                // Setup the acutal configuration. Configurator will use the binary pack to lazily load the real data as requested
                configurator.UseConfig(configID, culture, binaryPack, uri);
                NotifyUseOfXmlPatch(key, info, uri, isEmbedded);
            }
        }

        private bool CanUseXmlPatch(ConfigKey key, bool isEmbedded)
        {
            // If we're processing an embedded file and want to use it...
            if (isEmbedded && basis.Contains(key))
            {
                // Ensure that it's not an embedded file since those always win
                return false;
            }

            // Downloaded patches are always allowed, even for keys loaded from text sources.
            return true;
        }

        private bool NotifyUseOfXmlPatch(ConfigKey key, DlcPackInfo info, AssetUri file, bool isEmbedded)
        {
            // Events go to eventQueue. PACK_APPLIED is emitted only the first time a pack's cache
            // URI is seen, while PATCH_APPLIED is emitted for every file.
            var cacheUri = info.GetCacheUri();
            if (uniquePacks.Add(cacheUri))
            {
                DlcEvent.PACK_APPLIED.Emit(info, eventQueue);
            }

            var patchInfo = new DlcPatchInfo(info, file, key.culture);
            DlcEvent.PATCH_APPLIED.Emit(patchInfo, eventQueue);

            // Embedded keys join basis, which blocks later embedded packs and the local pass for
            // them. The method returns false if the key was already in basis. Downloaded keys join
            // only patches.
            if (isEmbedded)
            {
                if (!basis.Add(key))
                {
                    return false;
                }
            }
            else
            {
                patches.Add(key);
            }

            return true;
        }

        protected IFuture ProcessDataSourceType(ConfigSourceType sourceType, bool async)
        {
            // The default source type is resolved again on each pass. A player setting other than
            // Default wins; otherwise TextDataSource's default is used.
            var defaultSourceType = ResolveDefaultConfigSourceType();
            var isDefaultSourceType = defaultSourceType == sourceType;

            return ProcessDataSources(sourceType, isDefaultSourceType, async);
        }

        protected ConfigSourceType ResolveDefaultConfigSourceType()
        {
            var playerSourceType = XmlDataConfig.PlayerSourceType;
            if (playerSourceType != ConfigSourceType.Default)
            {
                return playerSourceType;
            }

            return TextDataSource.GetDefaultSourceType();
        }

        /// <summary>
        /// Skips keys that are excluded, already in basis, or have no data source for this
        /// xmlDataConfig. Only sources whose Source equals this pass's type are loaded.
        /// </summary>
        protected IFuture ProcessDataSources(ConfigSourceType sourceType, bool isDefaultSource, bool async)
        {
            using (var loading = DynamicArray<IFuture>.Get())
            {
                foreach (var key in includes)
                {
                    var configID = key.configID;
                    var culture  = key.culture;

                    if (IsExcluded(configID, culture))
                    {
                        continue;
                    }

                    // Basis wins
                    if (basis.Contains(key))
                    {
                        continue;
                    }

                    TextDataSource dataSource;
                    if (!configMap.GetTextDataSource(configID, xmlDataConfig, out dataSource))
                    {
                        continue;
                    }

                    if (dataSource == null)
                    {
                        continue;
                    }

                    if (dataSource.Source == ConfigSourceType.Default && !isDefaultSource)
                    {
                        continue;
                    }

                    if (dataSource.Source != sourceType)
                    {
                        continue;
                    }

                    // Sets the lang token for the key's culture before loading. A culture-neutral
                    // key gets null tokens.
                    dataSource.tokens = GetTokens(culture);

                    if (async)
                    {
                        // Each async load captures its own key and dataSource, since both are
                        // declared per iteration. Data that arrives successfully is applied as it
                        // arrives.
                        var load = Promise.Tap(
                            dataSource.LoadAsyncBySourceType(sourceType, false, 3000), 
                            data => { ProcessDataSource(key, data, dataSource, sourceType); }
                            ).CatchThen(error =>
                            {
                                // The error is reported and turned into a null result, so this
                                // load ends resolved instead of failing the combined promise.
                                NotifyDataSourceError(configID, sourceType, dataSource, error);
                                return (string)null;
                            });

                        loading.Add(load);
                    }
                    else
                    {
                        // Timeout of 3s
                        string data = dataSource.LoadBySourceType(sourceType, 3000);
                        // An empty or null result is ignored and leaves the key for a later pass.
                        if (!string.IsNullOrEmpty(data))
                        {
                            ProcessDataSource(key, data, dataSource, sourceType);
                        }
                    }
                }

                // In sync mode nothing is added to loading, and all the work has already run.
                return Promise.All(loading);
            }
        }

        protected void NotifyDataSourceError(ContentConfigID configID, ConfigSourceType sourceType, TextDataSource dataSource, object error)
        {
            // Only checks that sourceType is Local or Remote. Any other value throws
            // ArgumentOutOfRangeException.
            switch (sourceType)
            {
                case ConfigSourceType.Local:
                    break;
                case ConfigSourceType.Remote:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(sourceType), sourceType, string.Empty);
            }
        }

        protected void ProcessDataSource(ConfigKey key, string data, TextDataSource dataSource, ConfigSourceType sourceType)
        {
            // Empty data is ignored and does not mark the key as loaded.
            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            switch (sourceType)
            {
                case ConfigSourceType.Local:
                    break;
                case ConfigSourceType.Remote:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(sourceType), sourceType, string.Empty);
            }

            // Adding the key to basis before applying gives this source precedence: later embedded
            // packs and the local pass skip the key.
            basis.Add(key);
            configurator.UseConfig(key.configID, key.culture, data);
        }

        //----------------------------

        protected IPackReadOnly GetTokens(Culture culture)
        {
            // The same tokens object is cleared, refilled and returned on each call. The method
            // returns null when no token was written, which happens when culture is null.
            tokens.Clear();
            WriteTokens(tokens, culture);

            return tokens.Count < 1 ? null : tokens;
        }

        protected static void WriteTokens(IPackWriteOnly tokens, Culture culture)
        {
            if (culture != null)
            {
                tokens["lang"] = culture.Name;
            }
        }

        //---------------------------------------------------------------------
        // Disposable
        //---------------------------------------------------------------------

        public void Dispose()
        {
            // Disposes the configurator passed to the constructor.
            Disposer.Dispose(configurator);
        }
    }
}
