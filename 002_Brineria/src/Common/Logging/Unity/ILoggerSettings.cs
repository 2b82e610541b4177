/*
 * Read-only logger options: the log level, which parts to show, and the date-time format.
 */
namespace Common.Logging.Unity
{
	public interface ILoggerSettings
	{
		LogLevel Level { get; }
		bool ShowLevel { get; }
		bool ShowDateTime { get; }
		bool ShowLogName { get; }
		string DateTimeFormat { get; }
	}
}
