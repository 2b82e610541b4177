/*
 * Picks a way for a city to gain a given resource. It looks first among the city's own buildings,
 * then among all game buildings, and returns one suggested action. Find is the only entry point,
 * and City and GameBuildings must be set before it runs. The option flags choose which of the two
 * searches take part. The city search can suggest upgrading the capitol or opening an unopened
 * building. The game search suggests the best building to construct and how many copies cover the
 * required amount.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Brineria.Game.UI;

namespace Brineria.Game.Finders {
    public class ResourceFinder {
        /// <summary>
        /// Kind of step a ResourceFindEntry suggests; Find only ever returns Upgrade, Open or
        /// Build, never None.
        /// </summary>
        public enum DoAction {
            None,
            Build,
            Open,
            Upgrade
        }

        /// <summary>
        /// Bit flags, so InCity | InGame selects both searches; Default is zero and means
        /// DefaultOptions is used instead.
        /// </summary>
        [Flags]
        public enum Option {
            Default = 0,
            InCity = 1 << 0,
            InGame = 1 << 1
        }

        public ResourceFinder( PlayerCity city ) {
            this.city = city;
        }

        #region Props
        protected PlayerCity city = null;
        public PlayerCity City {
            get { return city; }
            set { city = value; }
        }

        protected Option defaultOptions = Option.InCity | Option.InGame;
        public Option DefaultOptions {
            get { return defaultOptions; }
            set { defaultOptions = value; }
        }

        protected IEnumerable<BuildingEntity> gameBuildings = null;
        public IEnumerable<BuildingEntity> GameBuildings {
            get { return gameBuildings; }
            set { gameBuildings = value; }
        }

        #endregion

        #region Impl
        /// <summary>
        /// A city hit returns at once, and the game search runs only when the city search found
        /// nothing. Null comes back when InGame is set and finds no building, or when neither flag
        /// is set.
        /// </summary>
        public ResourceFindEntry Find( CityResourceType resourceType, int requireValue, Option options = Option.Default ) {
            int value;
            ResourceFindEntry result = null;

            if( options == Option.Default )
                options = defaultOptions;

            bool fInCity = (options & Option.InCity) == Option.InCity;
            if( fInCity ) {

                // When the required value is zero or less and the city's era does not accept that
                // amount, the answer is to upgrade the capitol, before any building is examined.
                if( requireValue <= 0 && !City.FitInEra( CityResources.Create( resourceType, requireValue ), resourceType ) ) {

                    var capitol = (CityBuilder.Buildings.Data.IRuntimeBuilding)BuildingManager.GetCapitol();
                    return new ResourceFindEntry() {
                        action = DoAction.Upgrade,
                        playerBuilding = capitol.PlayerBuildingEntity,
                        building = capitol.BuildingEntity,
                        count = 1
                    };
                }

                // The first unopened building on unlocked territory whose effect yields a positive
                // amount of the resource wins, so the order GetBuildings returns decides between
                // candidates.
                foreach( var playerbuilding in City.Entity.GetBuildings() ) {
                    if( playerbuilding == null )
                        continue;
                        
                    if( playerbuilding.IsOpen )
                        continue;

                    if( !City.Map.IsTerritoryUnlocked( playerbuilding ) )
                        continue;

                    CityResources effect;
                    // Buildings with a base use the city's full effect calculation; the others use
                    // only the base effect of their definition.
                    if( playerbuilding.HasBase ) {
                        effect = city.CalculateEffect( playerbuilding );
                    } else {
                        effect = city.CalculateBaseEffect( playerbuilding.GetBuilding() );
                    }

                    value = effect.GetValue( resourceType );
                    if( value <= 0 )
                        continue;

                    return new ResourceFindEntry() {
                        action = DoAction.Open,
                        playerBuilding = playerbuilding,
                        building = playerbuilding.Building,
                        count = 1
                    };
                }
            }


            bool fInGame = (options & Option.InGame) == Option.InGame;
            if( fInGame ) {
                BuildingEntity entity = null;

                foreach( var building in GameBuildings ) {

                    // skip old buildings
                    if( building.HasTag( GameTags.OLD, GameTags.EXCLUSIVE ) )
                        continue;

                    // not to early
                    var playerLevel = City.Player.Level;
                    if( building.Level > playerLevel )
                        continue;

                    // only pay coins
                    if( building.OnlyCoinsPrice( City.Player ) )
                        continue;

                    var category = WindowTools.constructions.GetCategory( building );
                    if( category == ConstructionsWindowTools.Category.Art )
                        continue;

                    var effect = City.CalculateBaseEffect( building );
                    value = effect.GetValue( resourceType );
                    if( value <= 0 )
                        continue;

                    // Skips buildings the city cannot place enough copies of; e.g. requireValue 10
                    // and value 3 need ceil(10/3) = 4 copies.
                    if( !city.CanPlaceMore( building, Mathf.CeilToInt( (float)requireValue / (float)value ) ) )
                        continue;

                    // Keeps the building with the highest base yield, and on equal yield the one
                    // with the lower next money price. The price comparison only runs when an
                    // entity is already held, because value is positive here and basicValue is 0
                    // while entity is null.
                    bool fTakeNext = entity == null;
                    
                    int basicValue = entity != null ? city.CalculateBaseEffect( entity ).GetValue( resourceType ) : 0;
                    fTakeNext |= basicValue < value;
                    fTakeNext |= (basicValue == value) && ( building.GetNextMoneyPrice( City.Player) < entity.GetNextMoneyPrice( City.Player ) );

                    if( fTakeNext ) {
                        entity = building;
                    }
                }

                if( entity == null )
                    return null;

                // The count is recomputed from the chosen building's yield; e.g. 10 required at 4
                // per building gives ceil(2.5) = 3.
                value = city.CalculateBaseEffect( entity ).GetValue( resourceType );
                result = new ResourceFindEntry() {
                    action = DoAction.Build,
                    building = entity,
                    count = Mathf.CeilToInt( (float)requireValue / (float)value )
                };
            }

            return result;
        }
        #endregion
    }

    /// <summary>
    /// Result of Find: the action, the target building definition, the player's own building for
    /// Open and Upgrade (left null for Build), and how many are needed.
    /// </summary>
    public class ResourceFindEntry {
        public ResourceFinder.DoAction action;
        public PlayerBuilding playerBuilding;
        public BuildingEntity building;
        public int count;
    }
}
