/*
 * Opens a finished construction in the active player's city and, for drop-category buildings,
 * starts a contract the player gives to themselves. It also builds validated contracts from a
 * construction ID, a level and a remaining time.
 */
using System;
using Brineria.Game.Config;
using Brineria.Game.Waypoints;
using UnityEngine;
using CityBuilder.Buildings.Data;

namespace Brineria.Game
{
    public class ContractServiceSys
    {
        public static Player Player { get { return GameService.ActivePlayer; } }

        public static void OpenConstruction( PlayerBuilding entity )
        {
            Player.City.SetOpen( entity, true );
            // Removes the head of the building's contract queue once the building is open.
            entity.contractQueue.Dequeue();
            var building = entity.GetBuilding();

            switch( building.Category )
            {
                case BuildingClass.Drop:
                    {
                        var commerce = Player.Commerce;

                        var newContract = commerce.CreateContract( Player, Player, entity, 1 );

                        // The contract is launched only when the check returns zero or more;
                        // otherwise it is left unlaunched.
                        if( commerce.CanLaunchContract( newContract ) >= 0 )
                        {
                            commerce.LaunchContract( newContract );
                        }
                    }
                    break;
            }   
        }

        /// <summary>
        /// timeleft is in seconds, so 90 gives a duration of 1 minute 30 seconds.
        /// </summary>
        public static PlayerContract CreateContract( int constructionID, int level, int timeleft )
        {
            var contract = new PlayerContract( Player )
            {
                ConstructionID = constructionID,
                Level = level
            };
            contract.view.Creator = Player;
            contract.view.Executer = Player;
            contract.view.duration = TimeSpan.FromSeconds( timeleft );

            Player.Commerce.ValidateContract( contract );
            return contract;
        }
    }

}
