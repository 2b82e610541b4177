
/*
 * Abstract base for contract operations that return int codes, with GetError giving a code's
 * message.
 */
namespace Brineria.Game.Network
{
	public abstract class NetworkContractService : INetworkContractService
	{
		public abstract int LaunchContract(PlayerContract contract);
		public abstract int DeleteContract(PlayerContract contract);

		public abstract string GetError(int errorCode);
	}
}
