/*
 * Turns a city-trigger setting into a live trigger that fires when the player unlocks a territory,
 * builds a building's base or opens a building. GetRuntimeTrigger picks one nested RuntimeTrigger
 * class by type. Each class records the owning player's ID when it is created and ties a handler
 * to a game event to catch changes as they happen. Each also offers UpdateTrigger, which polls the
 * current city state for a condition that already holds. Both paths end in Dispatch, and Dispose
 * releases the event tie.
 */
using System;
using Brineria.Game;
using Brineria.LiveValues;
using Brineria.MVCS;
using BRARIMEX;

namespace Brineria.Game
{
    public sealed class CityTriggerEntity : GameTriggerEntity
    {
        // Data
        public CityTriggerType type = CityTriggerType.OpenBuilding;
        /// <summary>
        /// Target of the trigger; its ID is compared with the territory ID or the building ID,
        /// depending on type.
        /// </summary>
        public GameEntity entity;
        /// <summary>
        /// Passed to the two building triggers; the territory trigger is built without it.
        /// </summary>
        public int count = 0;

        protected override RuntimeTrigger GetRuntimeTrigger(GameService service)
        {
            switch(type)
            {
                case CityTriggerType.OpenBuilding:
                    return new PlayerOpenBuildingTrigger(service, entity, count);
                case CityTriggerType.BuildBuilding:
                    return new PlayerBuildBuildingTrigger(service, entity, count);
                case CityTriggerType.OpenTerritory:
                    return new PlayerOpenTerritoryTrigger(service, entity);
                default:
                    // A type value outside the three named members, such as one cast from an
                    // integer, throws instead of giving no trigger.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #region // Runtime triggers

        /// <summary>
        /// Fires for one territory, either from the unlock event or from a poll of the city's
        /// unlocked territories.
        /// </summary>
        internal sealed class PlayerOpenTerritoryTrigger : RuntimeTrigger
        {
            private GameEntity entity;
            private EventActionRef actionRef;
            private int playerID;

            public PlayerOpenTerritoryTrigger(GameService service, GameEntity entity)
            {
                // The ID is captured once, so later checks compare against the player who was
                // active when the trigger was made, not whoever is active later.
                this.playerID = service.Player.ID;
                this.entity = entity;
                this.actionRef= Context.Game.Tie<TerritoryUnlock>(PlayerCity.TERRITORY_UNLOCK,
                    this.OnTerritoryUnlocked);
            }

            protected void OnTerritoryUnlocked(TerritoryUnlock territoryData)
            {
                // Only the territory ID is compared on this path; the player check is made only in
                // UpdateTrigger.
                if (territoryData.entity.entityID == this.entity.ID)
                    Dispatch();
            }
            public override void UpdateTrigger()
            {
                var activePlayer = GameService.ActivePlayer;
                // Polling does nothing when no player is active or a different player is active;
                // the trigger then waits for the event or a later poll.
                if(activePlayer == null || activePlayer.ID != playerID) return;
                if(activePlayer.City.IsTerritoryUnlocked(entity.ID))
                    Dispatch();
            }

            public override void Dispose()
            {
                this.actionRef.Dispose();
            }
        }

        /// <summary>
        /// Shared event path for the build and open triggers; subclasses pick the event, assign
        /// subscription and define the poll condition.
        /// </summary>
        internal abstract class PlayerBuildingTriggerBase : RuntimeTrigger
        {
            protected GameEntity entity = null;
            protected EventActionRef subscription;
            protected int playerId = 0;

            protected PlayerBuildingTriggerBase(GameService service, GameEntity gameEntity, int count)
            {
                this.playerId = service.Player.ID;
                this.entity = gameEntity;
            }

            protected void BuildingTrigger(PlayerBuilding building)
            {
                // Updates for other players' buildings are ignored.
                if(building.Player.ID != playerId)
                    return;

                var buildingEntity = building.GetBuilding();
                // The match compares against a construction entity built from the building's ID,
                // while the polling subclasses compare BuildingID with entity.ID directly.
                if(this.entity == GameEntity.Construction(buildingEntity.ID))
                    this.Dispatch();
            }

            public override void Dispose()
            {
                // subscription is assigned only in subclass constructors and is released here with
                // TryDispose.
                this.subscription.TryDispose();
            }
        }

        internal sealed class PlayerBuildBuildingTrigger : PlayerBuildingTriggerBase
        {
            public PlayerBuildBuildingTrigger(GameService service, GameEntity gameEntity, int count) : base(service, gameEntity,
                    count)
            {
                // Each base-state update for a matching building dispatches, so the trigger can
                // fire more than once.
                subscription = Context.Game.Tie<PlayerBuilding>(PlayerBuilding.HAS_BASE_STATE_UPDATE, BuildingTrigger);
            }

            public override void UpdateTrigger()
            {
                var player = GameService.ActivePlayer;
                if(player == null)
                    return;

                if(player.ID != playerId)
                    return;

                // Fires if any building of this type in the city already has its base; a null from
                // GetBuilding means none does.
                if(player.City.Entity.GetBuilding(it => it.BuildingID == entity.ID && it.HasBase) != null)
                    Dispatch();
            }
        }

        internal sealed class PlayerOpenBuildingTrigger : PlayerBuildingTriggerBase
        {
            public PlayerOpenBuildingTrigger(GameService service, GameEntity gameEntity, int count) : base(service, gameEntity, count)
            {
                // Same as the build trigger but keyed to the open-state event.
                subscription = Context.Game.Tie<PlayerBuilding>(PlayerBuilding.OPEN_STATE_UPDATE, BuildingTrigger);
            }

            public override void UpdateTrigger()
            {
                var player = GameService.ActivePlayer;
                if(player == null)
                    return;

                if(player.ID != playerId)
                    return;

                // Fires if any building of this type is already open.
                if(player.City.Entity.GetBuilding(it => it.BuildingID == entity.ID && it.IsOpen) != null)
                    Dispatch();
            }
        }

        #endregion

        // Enums

        #region // CityTriggerType

        public enum CityTriggerType
        {
            /// <summary>
            /// Values are explicit, so reordering the members keeps each number.
            /// </summary>
            OpenBuilding = 0,
            BuildBuilding = 1,
            OpenTerritory = 2
        }

        #endregion
    }
}
