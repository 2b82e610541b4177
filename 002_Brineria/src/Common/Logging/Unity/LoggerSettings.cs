/*
 * A plain, mutable ILoggerSettings holder whose properties read and write the matching fields; a
 * new instance logs Info and above and shows the level, date-time and logger name.
 */
namespace Common.Logging.Unity {
    public class LoggerSettings: ILoggerSettings {
        /// <summary>
        /// Shared instance that UnityLoggerFactoryAdapter uses when given null settings, so
        /// changing it affects every logger built that way.
        /// </summary>
        public static readonly LoggerSettings Default = new LoggerSettings();

        /// <summary>
        /// Null by default, which DateTime.ToString treats as the general format.
        /// </summary>
        protected string dateTimeFormat;
        protected LogLevel level = LogLevel.Info;

        protected bool showLevel = true;
        protected bool showDateTime = true;
        protected bool showLogName = true;

        public LoggerSettings() { }

        public LogLevel Level {
            get { return level; }
            set { level = value; }
        }

        public string DateTimeFormat {
            get { return dateTimeFormat; }
            set { dateTimeFormat = value; }
        }

        public bool ShowLevel {
            get { return showLevel; }
            set { showLevel = value; }
        }

        public bool ShowDateTime {
            get { return showDateTime; }
            set { showDateTime = value; }
        }

        public bool ShowLogName {
            get { return showLogName; }
            set { showLogName = value; }
        }
    }
}
