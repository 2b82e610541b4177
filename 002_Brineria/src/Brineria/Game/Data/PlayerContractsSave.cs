/*
 * Holds one player's ID together with the building and game contracts that the player's Commerce
 * reports as due for execution. Update refills both lists from a Player, and Union appends another
 * save's lists onto this one.
 */
using System.Collections.Generic;
using BRARIMEX.Collections;

namespace Brineria.Game.Data
{
    public class PlayerContractsSave
    {
        public int playerID;
        public DynamicArray<PlayerContract> buildingContracts;
        public DynamicArray<PlayerGameContract> gameContracts;

        /// <summary>
        /// Creates the list on first access. Code that reads a save whose list was never filled
        /// therefore gets an empty list instead of null.
        /// </summary>
        public DynamicArray<PlayerContract> LazyBuildingContracts { get { return buildingContracts ?? (buildingContracts = new DynamicArray<PlayerContract>()); } }
        public DynamicArray<PlayerGameContract> LazyGameContract { get { return gameContracts ?? (gameContracts = new DynamicArray<PlayerGameContract>()); } }

        public void Update(Player player)
        {
            this.playerID = player.ID;
            UpdateBuildingContracts(player);
            UpdateGameContracts(player);
        }

        public void Union(PlayerContractsSave other)
        {
            if (other == null)
            {
                return;
            }
            LazyGameContract.AddRange(other.gameContracts);
            LazyBuildingContracts.AddRange(other.buildingContracts);
        }

        private void UpdateBuildingContracts(Player player)
        {
            DynamicArray<PlayerContract> contracts = LazyBuildingContracts;
            // Cleared first so each Update replaces the previous snapshot instead of adding to it.
            contracts.Clear();
            player.Commerce.GetContractsToExecute(contracts);
        }

        private void UpdateGameContracts(Player player)
        {
            DynamicArray<PlayerGameContract> contracts = LazyGameContract;
            contracts.Clear();
            player.Commerce.GetGameContractsToExecute(contracts);
        }
        
    }
}
