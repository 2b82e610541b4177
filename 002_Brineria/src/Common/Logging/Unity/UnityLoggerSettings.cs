/*
 * A ScriptableObject asset that supplies ILoggerSettings and, before the first scene loads,
 * installs a UnityLoggerFactoryAdapter built from it as LogManager.Adapter. Initialize takes the
 * first asset found in Resources, or a new default instance if there is none. It then follows the
 * overrides links to the last asset in the chain.
 */
using UnityEngine;

namespace Common.Logging.Unity {
    public class UnityLoggerSettings : ScriptableObject, ILoggerSettings {
        public UnityLoggerSettings overrides;

        public bool        autoLevel = true;
        public  LogLevel         level = LogLevel.Debug;
        public bool showDateTime;
        public string dateTimeFormat;

        public bool showLogName = true;
        public bool showLevel = true;

        protected static UnityLoggerFactoryAdapter adapter;
        public LogLevel Level {
            // With autoLevel set, the level field is ignored and Info is used; a new asset has
            // autoLevel on.
            get { return autoLevel ? LogLevel.Info : level; }
        }
        public string DateTimeFormat { get { return dateTimeFormat; } }
        public bool ShowLevel { get { return showLevel; } }
        public bool ShowDateTime { get { return showDateTime; } }
        public bool ShowLogName { get { return showLogName; } }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Initialize() {
            // A non-null static adapter means setup has already run.
            if(adapter != null)
                return;

            var found = Resources.LoadAll<UnityLoggerSettings>("");
            var settings = found.Length > 0 ? found[0] : CreateInstance<UnityLoggerSettings>();

            while(settings.overrides != null)
                settings = settings.overrides;

            Debug.Log("UnityLoggerSettings::LogLevel: " + settings.Level);

            adapter = new UnityLoggerFactoryAdapter(settings);

            LogManager.Adapter = adapter;
        }
    }
}
