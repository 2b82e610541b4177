namespace Brineria.Game.Network
{
	/// <summary>
	/// Tells the game server about contracts; results below 0 are errors.
	/// </summary>
	public interface INetworkContractService
	{
		int LaunchContract(PlayerContract contract);
		int DeleteContract(PlayerContract contract);
	}
}
