/*
 * Handles contracts for the local game. When the current player did not create a contract,
 * LaunchContract appends it to the executer's contract save and writes the save back, and
 * DeleteContract removes matching contracts and writes the save back. Every path returns 0, and
 * GetError maps every code to "Unknown".
 */
using Brineria.Game.Data;
using BRARIMEX.Extensions;

namespace Brineria.Game.Network
{
	public class GameNetworkContractService : NetworkContractService
	{
		public GameNetworkContractService()
		{ }

		public GameService GameService { get { return GameService.Active; } }

		// IContractService

		public override int LaunchContract(PlayerContract contract)
		{
			// When the creator is the current player, nothing is stored and 0 is returned.
			if ( contract.IsCreator() ) return 0; // We are our own processors

			var gameSaveService = this.GameService.SaveService;

			// Load relevant save
			var contractSave = gameSaveService.GetPlayerContractsSave(contract.ExecuterID);
			// Launch appends to LazyBuildingContracts.
			contractSave.LazyBuildingContracts.Add(contract);

			// Write save
			gameSaveService.SetPlayerContractsSave(contractSave);
			return 0;
		}

		public override int DeleteContract(PlayerContract contract)
		{
			if ( contract.IsCreator() ) return 0; // We are our own processors

			var gameSaveService = this.GameService.SaveService;

			// Load relevant save
			var contractSave = gameSaveService.GetPlayerContractsSave(contract.ExecuterID);
			// The save is rewritten only when HasElements reports entries in buildingContracts.
			if ( contractSave.buildingContracts.HasElements() )
			{
				// Removes every entry in buildingContracts that Equals the given contract.
				contractSave.buildingContracts.RemoveAll(contract.Equals);

				// Write save
				gameSaveService.SetPlayerContractsSave(contractSave);
			}
			return 0;
		}

		public override string GetError(int errorCode)
		{
			switch ( errorCode )
			{
				default: return "Unknown";
			}
		}
	}
}
