// Stand-in for Common.Logging (the logging facade the game's Unity adapters plug into).
using System;

namespace Common.Logging
{
	public static class LogManager
	{
		private static ILoggerFactoryAdapter adapter;

		/// <summary>
		/// Until an adapter is set, loggers are handed out by a factory whose loggers drop everything.
		/// </summary>
		public static ILoggerFactoryAdapter Adapter
		{
			// Here an unset adapter always becomes the silent one; Common.Logging first tries the
			// application's logging configuration.
			get { return adapter ?? (adapter = new SilentAdapter()); }
			set { adapter = value; }
		}

		public static ILog GetLogger<T>()
		{
			return GetLogger(typeof(T));
		}

		public static ILog GetLogger(Type type)
		{
			return Adapter.GetLogger(type);
		}

		private sealed class SilentAdapter : ILoggerFactoryAdapter, ILog
		{
			public ILog GetLogger(Type type) { return this; }
			public ILog GetLogger(string key) { return this; }

			public bool IsTraceEnabled { get { return false; } }
			public bool IsDebugEnabled { get { return false; } }
			public bool IsInfoEnabled { get { return false; } }
			public bool IsWarnEnabled { get { return false; } }
			public bool IsErrorEnabled { get { return false; } }
			public bool IsFatalEnabled { get { return false; } }

			public void Trace(object message) { }
			public void Trace(object message, Exception exception) { }
			public void Debug(object message) { }
			public void Debug(object message, Exception exception) { }
			public void Info(object message) { }
			public void Info(object message, Exception exception) { }
			public void Warn(object message) { }
			public void Warn(object message, Exception exception) { }
			public void Error(object message) { }
			public void Error(object message, Exception exception) { }
			public void Fatal(object message) { }
			public void Fatal(object message, Exception exception) { }
		}
	}
}
