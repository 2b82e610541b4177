/*
 * ILog implementation that formats each message into a pooled MemoryWriter and hands it to a
 * UnityEngine logger. Every level method repeats the same steps. It returns early when
 * IsLevelEnabled fails, builds the line with Format (date-time, level tag, logger name, message
 * and exception, each optional per settings), then passes the buffered characters to DoWrite.
 * DoWrite cuts them into pieces and chooses the Unity log type. The public fields logger, name and
 * settings have no defaults and are filled by whoever creates the instance, so settings and logger
 * must be set before the first call.
 */
using System;
using System.Runtime.CompilerServices;
using BRARIMEX;
using BRARIMEX.IO;
using UnityEngine;

namespace Common.Logging.Unity {
    public sealed class UnityLogger: ILog {
        /// <summary>
        /// Upper-cased names of the LogLevel values 1, 2, 4, 8, 16 and 32, indexed by the exponent
        /// of two and filled once by the static constructor.
        /// </summary>
        private static readonly string[] levelNames;

        public UnityEngine.ILogger logger;
        public string              name;
        public ILoggerSettings     settings;

        static UnityLogger() {
            levelNames = new string[6];

            for(int i = 0; i < 6; i++) {
                LogLevel level = (LogLevel) (1 << i);
                levelNames[i] = level.ToString().ToUpper();
            }
        }

        public bool IsTraceEnabled { get { return IsLevelEnabled(LogLevel.Trace); } }
        public bool IsDebugEnabled { get { return IsLevelEnabled(LogLevel.Debug); } }
        public bool IsErrorEnabled { get { return IsLevelEnabled(LogLevel.Error); } }
        public bool IsFatalEnabled { get { return IsLevelEnabled(LogLevel.Fatal); } }

        public bool IsInfoEnabled {
            get { return IsLevelEnabled(LogLevel.Info); }
        }

        public bool IsWarnEnabled { get { return IsLevelEnabled(LogLevel.Warn); } }

        /// <summary>
        /// A level is enabled when it compares at or above the configured threshold in the enum's
        /// numeric order.
        /// </summary>
        public bool IsLevelEnabled(LogLevel value) {
            return settings.Level <= value;
        }

        public void Trace(object message) {
            if(!IsLevelEnabled(LogLevel.Trace))
                return;

            // The writer is disposed when the using block ends, after DoWrite has copied its
            // characters into strings.
            using(var writer = MemoryWriter.Get()) {
                Format(LogLevel.Trace, message, null, writer);
                DoWrite(LogLevel.Trace, writer);
            }
        }

        public void Trace(object message, Exception exception) {
            if(!IsLevelEnabled(LogLevel.Trace))
                return;

            using(var writer = MemoryWriter.Get()) {
                Format(LogLevel.Trace, message, exception, writer);
                DoWrite(LogLevel.Trace, writer);
            }
        }

        public void Debug(object message) {
            if(!IsLevelEnabled(LogLevel.Debug))
                return;

            using(var writer = MemoryWriter.Get()) {
                Format(LogLevel.Debug, message, null, writer);
                DoWrite(LogLevel.Debug, writer);
            }
        }

        public void Debug(object message, Exception exception) {
            if(!IsLevelEnabled(LogLevel.Debug))
                return;

            using(var writer = MemoryWriter.Get()) {
                Format(LogLevel.Debug, message, exception, writer);
                DoWrite(LogLevel.Debug, writer);
            }
        }

        public void Info(object message) {
            if(!IsLevelEnabled(LogLevel.Info))
                return;

            using(var writer = MemoryWriter.Get()) {
                Format(LogLevel.Info, message, null, writer);
                DoWrite(LogLevel.Info, writer);
            }
        }

        public void Info(object message, Exception exception) {
            if(!IsLevelEnabled(LogLevel.Info))
                return;

            using(var writer = MemoryWriter.Get()) {
                Format(LogLevel.Info, message, exception, writer);
                DoWrite(LogLevel.Info, writer);
            }
        }

        public void Warn(object message) {
            if(!IsLevelEnabled(LogLevel.Warn))
                return;

            using(var writer = MemoryWriter.Get()) {
                Format(LogLevel.Warn, message, null, writer);
                DoWrite(LogLevel.Warn, writer);
            }
        }

        public void Warn(object message, Exception exception) {
            if(!IsLevelEnabled(LogLevel.Warn))
                return;

            using(var writer = MemoryWriter.Get()) {
                Format(LogLevel.Warn, message, exception, writer);
                DoWrite(LogLevel.Warn, writer);
            }
        }

        public void Error(object message) {
            if(!IsLevelEnabled(LogLevel.Error))
                return;

            using(var writer = MemoryWriter.Get()) {
                Format(LogLevel.Error, message, null, writer);
                DoWrite(LogLevel.Error, writer);
            }
        }

        public void Error(object message, Exception exception) {
            if(!IsLevelEnabled(LogLevel.Error))
                return;

            using(var writer = MemoryWriter.Get()) {
                Format(LogLevel.Error, message, exception, writer);
                DoWrite(LogLevel.Error, writer);
            }
        }

        public void Fatal(object message) {
            if(!IsLevelEnabled(LogLevel.Fatal))
                return;

            using(var writer = MemoryWriter.Get()) {
                Format(LogLevel.Fatal, message, null, writer);
                DoWrite(LogLevel.Fatal, writer);
            }
        }

        public void Fatal(object message, Exception exception) {
            if(!IsLevelEnabled(LogLevel.Fatal))
                return;

            using(var writer = MemoryWriter.Get()) {
                Format(LogLevel.Fatal, message, exception, writer);
                DoWrite(LogLevel.Fatal, writer);
            }
        }

        /// <summary>
        /// Same steps as the per-level methods, with the level passed in.
        /// </summary>
        private void Write(LogLevel logLevel, object message, Exception exception) {
            if(!IsLevelEnabled(logLevel))
                return;

            using(var writer = MemoryWriter.Get()) {
                Format(logLevel, message, exception, writer);
                DoWrite(logLevel, writer);
            }
        }

        /// <summary>
        /// Output is cut into strings of at most 2048 characters, each logged as its own entry;
        /// with offset 0 and 5000 characters the loop emits 2048, 2048 and 904.
        /// </summary>
        private void DoWrite(LogLevel logLevel, ArrayRange<char> buffer) {
            const int maxLength = 2048;

            for(int i = buffer.offset; i < buffer.size; i += maxLength) {
                int count = buffer.size - i;
                if(count > maxLength) count = maxLength;
                var str = new string(buffer.array, i, count);
                // Trace, Debug, Info and Warn all go out as LogType.Log, and Error and Fatal as
                // LogType.Error; any other value, such as All or Off, throws.
                switch(logLevel) {
                    case LogLevel.Trace:
                    case LogLevel.Debug:
                    case LogLevel.Info:
                        logger.Log(LogType.Log, str);
                        break;
                    case LogLevel.Warn:
                        logger.Log(LogType.Log, str);
                        break;
                    case LogLevel.Error:
                    case LogLevel.Fatal:
                        logger.Log(LogType.Error, str);
                        break;
                    default: throw new ArgumentOutOfRangeException("level", logLevel, null);
                }
            }
        }

        private void Format(LogLevel logLevel, object message, Exception e, MemoryWriter writer) {
            // DateTimeFormat goes straight to DateTime.ToString, so a null format gives the
            // culture's general date-time pattern.
            if(settings.ShowDateTime) {
                writer.Write(DateTime.Now.ToString(settings.DateTimeFormat));
                writer.Write(' ');
            }

            if(settings.ShowLevel) {
                // The index is the base-2 logarithm of the level value: 8 shifts right three times
                // to reach 1, giving index 3 and the name of (LogLevel)8. Only the values 1 to 32
                // have a name in the table.
                int levelIndex = 0;
                int logLevelInt = (int) logLevel;
                while(logLevelInt > 1) {
                    logLevelInt >>= 1;
                    levelIndex++;
                }

                writer.Write('[');
                writer.Write(levelNames[levelIndex]);
                writer.Write(']');
                writer.Write(' ');
            }

            // With every part shown, a line reads like "<date> [LEVEL] Name::message".
            if(settings.ShowLogName) {
                writer.Write(name);
                writer.Write("::");
            }

            if(message != null)
                writer.Write(message);

            // The exception goes on its own line only after a message; with no message it starts
            // the text.
            if(e != null) {
                if(message != null)
                    writer.WriteLine();
                writer.Write(e);
            }
        }
    }
}
