// Stand-in for Common.Logging (the logging facade the game's Unity adapters plug into).
using System;

namespace Common.Logging
{
	public interface ILog
	{
		bool IsTraceEnabled { get; }
		bool IsDebugEnabled { get; }
		bool IsInfoEnabled { get; }
		bool IsWarnEnabled { get; }
		bool IsErrorEnabled { get; }
		bool IsFatalEnabled { get; }

		void Trace(object message);
		void Trace(object message, Exception exception);
		void Debug(object message);
		void Debug(object message, Exception exception);
		void Info(object message);
		void Info(object message, Exception exception);
		void Warn(object message);
		void Warn(object message, Exception exception);
		void Error(object message);
		void Error(object message, Exception exception);
		void Fatal(object message);
		void Fatal(object message, Exception exception);

		/// <summary>
		/// A default method here, formatting only while IsErrorEnabled; in Common.Logging each
		/// logger implements it.
		/// </summary>
		void ErrorFormat(string format, params object[] args)
		{
			if (IsErrorEnabled)
				Error(string.Format(format, args));
		}
	}
}
