// Stand-in for Common.Logging (the logging facade the game's Unity adapters plug into).
using System;

namespace Common.Logging
{
	public interface ILoggerFactoryAdapter
	{
		ILog GetLogger(Type type);
		ILog GetLogger(string key);
	}
}
