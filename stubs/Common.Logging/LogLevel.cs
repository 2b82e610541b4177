// Stand-in for Common.Logging (the logging facade the game's Unity adapters plug into).
namespace Common.Logging
{
	public enum LogLevel
	{
		All = 0,
		Trace = 1,
		Debug = 2,
		Info = 4,
		Warn = 8,
		Error = 16,
		Fatal = 32,
		Off = 64
	}
}
