/*
 * Chooses the game's locale and loads the matching language configuration, falling back to
 * English. Locale combines a stored player preference with the system locale from the injected
 * locale service and accepts only entries listed in LOCALES. SwitchLocale stores a choice and
 * calls RefreshLanguage, which runs a configuration flow for that locale's "lang-" file. The
 * members marked obsolete as errors form an older path that builds text data sources from a remote
 * template, a Resources asset or the pack's XML.
 */
using System;

using UnityEngine;

using BRARIMEX;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using Brineria;
using Brineria.MVCS;
using Brineria.Data;
using Brineria.IO;
using Brineria.Game.Config;
using Project.Game.Configuration;
using Project.Game.L10n;

namespace Project.Game.Services
{
    public class LanguageService : IInitializingService, IInjectable, IService
    {
        public const string URL_TEMPLATE = "https://localization.example/admin/loc/export.php?langtxt={0}&replace_at=1&langemptyfill=2";

        // Locales ---------------------------------------------------------------------------------

        public static readonly string   DEFAULT_LOCALE = "en";

        public static readonly string[] LOCALES = new string[] {
            DEFAULT_LOCALE, "fr-FR", "fr-CA", "it-IT", "de-DE", "es-ES", "pt-BR", "ko-KO", "zh-CHS", "zh-CHT", "zh-HK", "pt-PT", "es-LA", "ru-RU"
        };

        /// <summary>
        /// Player preference holding the chosen locale; the Locale setter writes it only with
        /// values found in LOCALES.
        /// </summary>
        protected readonly PlayerPref<string>   userLocale  = "locale-id";

        // Members ---------------------------------------------------------------------------------

        protected ContentConfigService      configService;
        /// <summary>
        /// Built in AfterPropertiesSet. Its Source, taken from the XML config when one is present,
        /// lets the obsolete loaders resolve a Default source type.
        /// </summary>
        protected TextDataSource            defaultDataSource;

        protected ILocaleProvider           localeProvider;
        protected ILocaleService            localeService;

        // Properties ------------------------------------------------------------------------------

        public string Locale
        {
            get
            {
                var sysLocale = SystemLocale;

                var localeValue = userLocale.GetValue(sysLocale);

                // A stored value not in LOCALES is replaced by the system locale, e.g. a stored
                // "ja-JP" yields SystemLocale. The system locale itself is returned without
                // checking it against LOCALES.
                return Array.IndexOf(LOCALES, localeValue) >= 0 ? localeValue : sysLocale;
            }

            set
            {
                // Unknown values are dropped silently, e.g. "en-US" is not stored because only
                // "en" is listed.
                if (Array.IndexOf(LOCALES, value) >= 0)
                {
                    userLocale.Value    = value;
                }
            }
        }

        public string SystemLangRaw     { get { return localeProvider.Language; } }
        public string SystemLangIDRaw   { get { return localeProvider.LanguageID; } }
        public string SystemRegionRaw   { get { return localeProvider.Region; } }
        public string SystemLocaleRaw   { get { return localeProvider.Language + "_" + localeProvider.Region; } }

        public string SystemLocale      { get { return localeService.Locale; } }

        // IInjectable -----------------------------------------------------------------------------

        public void Inject(IContext context)
        {
            context.AutoWire(ref configService);
            context.AutoWire(ref localeProvider);
            context.AutoWire(ref localeService);
        }

        // IInitializingService --------------------------------------------------------------------

        public void AfterPropertiesSet(IContext context)
        {
            // Created even when the config has no language entry; in that case its Source keeps
            // the TextDataSource default.
            defaultDataSource               = new TextDataSource();

            var xmlConfig                   = ConfigFile<XmlDataConfig>.SafeLoad();
            var textDataSource              = xmlConfig.language;
            if (textDataSource != null)
            {
                defaultDataSource.Source    = textDataSource.Source;
            }
        }

        // Interface -------------------------------------------------------------------------------

        public IFuture SwitchLocale(string value)
        {
            Locale  = value;
            return RefreshLanguage();
        }

        public IFuture RefreshLanguage()
        {
            var flow    = configService.CreateConfigurationFlow();

            try
            {
                var locale  = Locale;
                flow.UseFile("lang-" + locale);
                // If the locale flow fails asynchronously, a fresh flow for the English file runs
                // and its outcome becomes the result.
                return flow.Run(true).CatchThen(error =>
                {
                    flow = configService.CreateConfigurationFlow();
                    flow.UseFile("lang-" + "en");
                    return flow.Run(true);
                });
            }
            catch (Exception e)
            {
                // A synchronous exception while preparing or starting the locale flow is logged.
                // Control then falls through to the English attempt below, which uses the same
                // flow object.
                Log.Exception(e);
            }

            try
            {
                flow.UseFile("lang-" + "en");
                return flow.Run(true);
            }
            catch (Exception e)
            {
                // The caller receives a rejected promise only when the English attempt also throws
                // synchronously.
                return Promise.Reject(e);
            }
        }

        /// <summary>
        /// Marked obsolete with the error flag set, so any reference from code outside obsolete
        /// members fails to compile.
        /// </summary>
        [Obsolete("", true)]
        public IFuture<string> FetchLanguage(ConfigSourceType sourceType, bool async)
        {
            // A Default request resolves first to the configured source and then, if still
            // Default, to TextDataSource's own default type.
            if (sourceType == ConfigSourceType.Default && defaultDataSource != null)
            {
                sourceType  = defaultDataSource.Source;
            }

            if (sourceType == ConfigSourceType.Default)
            {
                sourceType  = TextDataSource.GetDefaultSourceType();
            }

            // For a Local source, the pack's XML is returned directly when present and no data
            // source is created.
            if (sourceType == ConfigSourceType.Local)
            {
                var xml     = configService.GetXmlFileOfPack(XmlFileName);
                if (!string.IsNullOrEmpty(xml))
                {
                    return Promise.Resolve(xml);
                }
            }

            var dataSource  = CreateDataSource(sourceType, Locale);

            if (async)
            {
                // On failure, the async path falls back to local or default text, and it disposes
                // the data source once the promise settles.
                return Promise.Finally(dataSource.LoadAsync(sourceType).CatchThen(e => GetLocalOrDefault(dataSource)),
                                       dataSource.Dispose);
            }

            try
            {
                return Promise.Resolve(GetLocalOrDefault(dataSource));
            }
            catch (Exception e)
            {
                return Promise.Reject<string>(e);
            }
            finally
            {
                dataSource.Dispose();
            }
        }

        [Obsolete("", true)]
        private string GetLocalOrDefault(TextDataSource dataSource)
        {
            // Tries the locale's own local text first, then the default source's local text,
            // passing 3000 to each load. If both come back empty, it throws.
            var xml     = dataSource.Load(ConfigSourceType.Local, 3000);
            if (!string.IsNullOrEmpty(xml))
            {
                return xml;
            }

            if (defaultDataSource != null)
            {
                xml     = defaultDataSource.LoadBySourceType(ConfigSourceType.Local, 3000);
            }

            if (string.IsNullOrEmpty(xml))
            {
                throw new Exception("Unable to load language from any available source!");
            }

            return xml;
        }

        [Obsolete("", true)]
        private TextDataSource CreateDataSource(ConfigSourceType sourceType, string locale)
        {
            if (sourceType == ConfigSourceType.Default && defaultDataSource != null)
            {
                sourceType      = defaultDataSource.Source;
            }

            if (sourceType == ConfigSourceType.Default)
            {
                sourceType      = TextDataSource.GetDefaultSourceType();
            }

            var dataSource      = new TextDataSource() {
                Source          = sourceType
            };

            // Re-reads Source from the data source so the checks below use the value it actually
            // holds after assignment.
            sourceType          = dataSource.Source;

            // Order of ConfigSourceType matters: Remote and above also get a Local fallback asset
            // through the second check.
            if (sourceType >= ConfigSourceType.Remote)
            {
                dataSource.url  = string.Format(URL_TEMPLATE, locale);
            }

            if (sourceType >= ConfigSourceType.Local)
            {
                dataSource.textAsset    = Resources.Load<TextAsset>("Languages/lang-" + locale);
            }

            return dataSource;
        }

        // Legacy ----------------------------------------------------------------------------------

        [Obsolete("", true)]
        public string XmlFileName
        {
            get { return "lang-" + Locale; }
        }
    }
}
