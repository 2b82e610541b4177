/*
 * Stats kept in runtime, session and persistent pack objects, each made on request when create is
 * true, with a Flush call.
 */
using BRARIMEX.Serialization;

namespace Brineria.Game
{
	public interface IStats
	{
		void Flush();
		IPackObject Runtime(bool create);
		IPackObject Session(bool create);
		IPackObject Persistent(bool create);
	}
}
