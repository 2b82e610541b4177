/*
 * Hands out UnityLogger instances keyed by Type or by string, creating each one on first request
 * and caching it so later requests for the same key share one logger. Every logger shares the
 * adapter's settings, which default to LoggerSettings.Default.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.IO;
using UnityEngine;

namespace Common.Logging.Unity {
	public sealed class UnityLoggerFactoryAdapter : ILoggerFactoryAdapter {
		readonly Dictionary<object, ILog> _cacheLoggers = new Dictionary<object, ILog>();
        public readonly ILoggerSettings settings;
        private readonly object _sync = new object();

		public UnityLoggerFactoryAdapter(ILoggerSettings settings) {
		    this.settings = settings ?? LoggerSettings.Default;
		}

	    public ILog GetLogger(Type type) {
			ILog log;
			// Lookup and creation happen under one lock, so two threads asking for a new key get
			// one logger. CreateLogger takes the lock again, which Monitor allows on the same
			// thread.
			lock(_sync) {
				if(!_cacheLoggers.TryGetValue(type, out log))
					log = CreateLogger(type, NameByType(type));
			}

			return log;
		}

		public ILog GetLogger(string key) {
			ILog log;
			lock(_sync) {
				// Type and string keys share one dictionary but never match each other, so
				// typeof(Foo) and "Foo" give two loggers.
				if(!_cacheLoggers.TryGetValue(key, out log))
					log = CreateLogger(key, key);
			}

			return log;
		}

		ILog CreateLogger(object key, string name) {

			lock(_sync) {
				var logger = new UnityLogger {
                    name = name,
                    settings = settings,
                    logger = Debug.logger
                };
				_cacheLoggers[key] = logger;
				return logger;
			}
		}

        /// <summary>
        /// Dictionary&lt;string, List&lt;int&gt;&gt; becomes "Dictionary&lt;String,List`1&gt;": the
        /// backtick suffix is cut only from the outer name, because argument names are not
        /// processed recursively.
        /// </summary>
        private static string NameByType(Type type) {
            var name = type.Name;
            if(!ReflectionCompatibilityUtils.IsGenericType(type))
                return name;

            using(var writer = MemoryWriter.Get()) {
                var tick = name.IndexOf('`');
                writer.Write(name, 0, tick < 0 ? name.Length : tick);
                writer.Write('<');

                var types = type.GetGenericArguments();

                for(int i = 0, n = types.Length; i < n; i++) {
                    if(i > 0)
                        writer.Write(',');
                    writer.Write(types[i].Name);
                }
                writer.Write('>');
                return writer.ToString();
            }
        }
    }
}
