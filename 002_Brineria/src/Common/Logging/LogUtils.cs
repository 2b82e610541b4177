/*
 * Extension helpers that let code choose an ILog severity from a LogLevel value at run time.
 * IsLevelEnabled and the non-generic Log overloads map each level to the matching ILog property or
 * method. The generic overloads ask IsLevelEnabled first, so no formatting happens when the level
 * is off. Formatting goes through the private Format, which fills one shared static argument
 * array, calls string.Format and clears the array again.
 */
using System;
using System.Diagnostics;

using JetBrains.Annotations;

namespace Common.Logging {
    public static class LogUtils {
        const int ARGS_SIZE = 3;

        static readonly char[] formatSymbols = {
            '{', '}'
        };

        /// <summary>
        /// Reused by every Format call instead of allocating a params array each time; Format
        /// clears it afterwards.
        /// </summary>
        static readonly object[] args = new object[ARGS_SIZE];

        /// <summary>
        /// All is always enabled and Off never is; any value outside the named levels throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static bool IsLevelEnabled(this ILog log, LogLevel level) {
            switch(level) {
                case LogLevel.All: return true;
                case LogLevel.Trace: return log.IsTraceEnabled;
                case LogLevel.Debug: return log.IsDebugEnabled;
                case LogLevel.Info: return log.IsInfoEnabled;
                case LogLevel.Warn: return log.IsWarnEnabled;
                case LogLevel.Error: return log.IsErrorEnabled;
                case LogLevel.Fatal:  return log.IsFatalEnabled;
                case LogLevel.Off: return false;
                default: throw new ArgumentOutOfRangeException("level");
            }
        }

        /// <summary>
        /// Only Trace through Fatal are accepted; All, Off and any other value reach the default
        /// and throw.
        /// </summary>
        public static void Log(this ILog log, LogLevel level, object message) {
            switch(level) {
                case LogLevel.Trace: log.Trace(message); break;
                case LogLevel.Debug: log.Debug(message); break;
                case LogLevel.Info: log.Info(message); break;
                case LogLevel.Warn: log.Warn(message); break;
                case LogLevel.Error: log.Error(message); break;
                case LogLevel.Fatal: log.Fatal(message); break;
                default: throw new ArgumentOutOfRangeException("level");
            }
        }

        /// <summary>
        /// A null exception falls back to the message-only ILog overload, so callers can pass ex
        /// whether or not one exists.
        /// </summary>
        public static void Log(this ILog log, LogLevel level, Exception ex, object message) {
            switch(level) {
                case LogLevel.Trace: if(ex == null) log.Trace(message); else log.Trace(message, ex); break;
                case LogLevel.Debug: if(ex == null) log.Debug(message); else log.Debug(message, ex); break;
                case LogLevel.Info: if(ex == null) log.Info(message); else log.Info(message, ex); break;
                case LogLevel.Warn: if(ex == null) log.Warn(message); else log.Warn(message, ex); break;
                case LogLevel.Error: if(ex == null) log.Error(message); else log.Error(message, ex); break;
                case LogLevel.Fatal: if(ex == null) log.Fatal(message); else log.Fatal(message, ex); break;
                default: throw new ArgumentOutOfRangeException("level");
            }
        }

        [StringFormatMethod("format")]
        public static void Log<T1>(this ILog log, LogLevel level, string format, T1 arg1) {
            // The check comes before Format, so a disabled level costs no string building and no
            // boxing of arg1.
            if(log.IsLevelEnabled(level))
                log.Log(level, Format(format, arg1));
        }

        [StringFormatMethod("format")]
        public static void Log<T1>(this ILog log, LogLevel level, Exception ex, string format, T1 arg1) {
            if(log.IsLevelEnabled(level))
                log.Log(level, ex, Format(format, arg1));
        }

        [StringFormatMethod("format")]
        public static void Log<T1, T2>(this ILog log, LogLevel level, string format, T1 arg1, T2 arg2) {
            if(log.IsLevelEnabled(level))
                log.Log(level, Format(format, arg1, arg2));
        }

        [StringFormatMethod("format")]
        public static void Log<T1, T2>(this ILog log, LogLevel level, Exception ex, string format, T1 arg1, T2 arg2) {
            if(log.IsLevelEnabled(level))
                log.Log(level, ex, Format(format, arg1, arg2));
        }

        [StringFormatMethod("format")]
        public static void Log<T1, T2, T3>(this ILog log, LogLevel level, string format, T1 arg1, T2 arg2, T3 arg3) {
            if(log.IsLevelEnabled(level))
                log.Log(level, Format(format, arg1, arg2, arg3));
        }

        [StringFormatMethod("format")]
        public static void Log<T1, T2, T3>(this ILog log, LogLevel level, Exception ex, string format, T1 arg1, T2 arg2, T3 arg3) {
            if(log.IsLevelEnabled(level))
                log.Log(level, ex, Format(format, arg1, arg2, arg3));
        }

        /// <summary>
        /// Unused trailing arguments stay null, which string.Format renders as empty, so with one
        /// argument "{0}-{1}" and 7 gives "7-". An index of 3 or more lies outside the three-slot
        /// array and makes string.Format throw FormatException.
        /// </summary>
        static string Format(string format, object arg1 = null, object arg2 = null, object arg3 = null) {
            if(format == null)
                throw new ArgumentNullException("format");

            // Text with no brace is returned as is, so "ready" stays "ready" whatever the
            // arguments.
            if(format.IndexOfAny(formatSymbols, 0, format.Length) < 0)
                return format;

            try {
                args[0] = arg1;
                args[1] = arg2;
                args[2] = arg3;
                return string.Format(format, args);
            }
            finally {
                // Clearing in finally, even when string.Format throws, stops the array from
                // holding the caller's arguments until the next call.
                Array.Clear(args, 0, ARGS_SIZE);
            }
        }
    }
}
