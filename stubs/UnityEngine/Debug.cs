// Stand-in for the Unity engine (UnityEngine).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// The console as the process started with it: the game may point Console.Out at Unity's log.
		static readonly System.IO.TextWriter s_Out = new System.IO.StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
		static readonly System.IO.TextWriter s_Error = new System.IO.StreamWriter(Console.OpenStandardError()) { AutoFlush = true };

		static readonly Logger s_Logger = new Logger();

		public static ILogger logger { get { return s_Logger; } }

		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context argument is ignored here, as in every overload here that takes one; Unity
		/// uses it to link the console entry to that object.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { WriteException(exception); }
		public static void LogException(Exception exception, Object context) { WriteException(exception); }

		/// <summary>
		/// These DrawLine and DrawRay overloads draw nothing in this stub, whatever the color or
		/// duration; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}

		static void WriteException(Exception exception)
		{
			string text = exception == null ? "null" : exception.GetType().FullName + ": " + exception.Message;
			Output(LogType.Exception, text, exception == null ? string.Empty : exception.StackTrace ?? string.Empty);
		}

		internal static void Write(LogType type, object message)
		{
			Output(type, message == null ? "Null" : message.ToString(), string.Empty);
		}

		static void Output(LogType type, string text, string stackTrace)
		{
			string prefix = type == LogType.Log ? string.Empty : type + ": ";
			if (type == LogType.Log || type == LogType.Warning) s_Out.WriteLine(prefix + text);
			else s_Error.WriteLine(prefix + text + (stackTrace.Length > 0 ? Environment.NewLine + stackTrace : string.Empty));
			Application.RaiseLogMessage(text, stackTrace, type);
		}
	}

	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public interface ILogger
	{
		bool logEnabled { get; set; }
		LogType filterLogType { get; set; }
		void Log(LogType logType, object message);
		void Log(LogType logType, string tag, object message);
		void Log(LogType logType, string tag, object message, Object context);
	}

	public class Logger : ILogger
	{
		public bool logEnabled { get; set; } = true;
		public LogType filterLogType { get; set; } = LogType.Log;

		bool Allowed(LogType type)
		{
			return logEnabled && (type == LogType.Exception || type <= filterLogType);
		}

		public void Log(LogType logType, object message)
		{
			if (Allowed(logType)) Debug.Write(logType, message);
		}

		public void Log(LogType logType, string tag, object message)
		{
			if (Allowed(logType)) Debug.Write(logType, tag + ": " + message);
		}

		public void Log(LogType logType, string tag, object message, Object context)
		{
			Log(logType, tag, message);
		}
	}
}
