/*
 * Routes anything written through System.Console into the Unity log. Before the first scene loads,
 * Console output and error are replaced by TextWriters that forward each write to Debug.logger:
 * standard output as LogType.Log and standard error as LogType.Error, each entry tagged
 * "Console:".
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Common.Logging.Unity {
    public class UnityConsoleLog {
        private static bool _initialized;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Initialize() {
            // Guard so a repeated call does not install new writers.
            if(_initialized)
                return;

            var redirectOut = new Logger(LogType.Log);
            var redirectError = new Logger(LogType.Error);

            Console.SetOut(redirectOut);
            Console.SetError(redirectError);
            _initialized = true;
        }

        private class Logger : TextWriter {
            private readonly ILogger _logger;
            private readonly LogType _logType;

            public Logger(LogType logType) {
                _logType = logType;
                _logger = Debug.logger;
            }

            public override Encoding Encoding {
                get { return Encoding.UTF8; }
            }

            /// <summary>
            /// Each single character becomes its own log entry.
            /// </summary>
            public override void Write(char value) {
                _logger.Log(_logType, "Console:", value);
            }

            /// <summary>
            /// Null or empty strings are dropped rather than logged as blank entries.
            /// </summary>
            public override void Write(string value) {
                if(string.IsNullOrEmpty(value)) return;
                _logger.Log(_logType, "Console:", value);
            }

            public override void Write(char[] buffer, int index, int count) {
                if(count < 1) return;
                _logger.Log(_logType, "Console:", new string(buffer, index, count));
            }

            /// <summary>
            /// No newline is appended; the line goes out as one entry, just like Write.
            /// </summary>
            public override void WriteLine(string value) {
                if(string.IsNullOrEmpty(value)) return;
                _logger.Log(_logType, "Console:", value);
            }
        }
    }

}
