/*
 * Routes game events to NPC and trade-ship behaviors: each public method finds the runtime actor
 * involved, builds a behavior description for it, queues it with SetNextBehavior and switches to
 * it at once with ApplyNextBehavior. The three trade-ship methods share one lookup pattern: find
 * the runtime transport whose model's TraderID equals the trader's EntityID, and otherwise create
 * a transport model for the trader's ship creature and rebuild the runtime from the models.
 * Arrival needs a port from GetRandomAvailablePort and stores it on the trader before the ship's
 * behavior is built.
 */
using CityBuilder.Buildings.Data;
using JetBrains.Annotations;
using Brineria.Data;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using UnityEngine;

namespace Brineria.Game
{
    public class NpcShortcuts
    {
        /// <summary>
        /// Gate for both Maui chest methods; while false (the default for a bool field) they return
        /// before touching any NPC.
        /// </summary>
        public bool AnimateMauiChest;

        /// <summary>
        /// Read from GameService on every access, so it always reflects the currently active player
        /// rather than a cached one.
        /// </summary>
        public Player Player => GameService.ActivePlayer;

        public void StartMauiChestStuff([NotNull] ExtraDecorData extraDecorData)
        {
            if (!AnimateMauiChest) return;
            // The first professional matching IsMaui is used; if none matches, the error is logged
            // and no behavior changes.
            var mauiProfessional = NpcManager.Mono.GetProfessional(x => x.IsMaui());
            if (mauiProfessional == null)
            {
                Debug.LogError("No Maui");
                return;
            }
            var mauiBehaviorDescription = new MauiChestOpeningBehaviorDescription(mauiProfessional, extraDecorData);
            mauiProfessional.BehaviorController.SetNextBehavior(mauiBehaviorDescription);
            mauiProfessional.BehaviorController.ApplyNextBehavior();
        }

        public void StopMauiChestStuff()
        {
            if (!AnimateMauiChest) return;
            var mauiProfessional = NpcManager.Mono.GetProfessional(x => x.IsMaui());
            if (mauiProfessional == null)
            {
                Debug.LogError("No Maui");
                return;
            }
            // Uses the same two-step pattern as StartMauiChestStuff, with ApplyNextBehavior
            // following SetDefaultWandering so the change takes effect immediately.
            mauiProfessional.SetDefaultWandering();
            mauiProfessional.BehaviorController.ApplyNextBehavior();
        }
        
        public void StartTradeShipArrival([NotNull] PlayerTrader playerTrader)
        {
            var port = GetRandomAvailablePort();
            if (port == null)
            {
                Debug.Log("UNABLE TO FIND A PORT FOR TRADER");
                return;
            }
            // Set before the transport lookup, so the port stays assigned even if no transport can
            // be found and the method returns early.
            playerTrader.CurrentPort = port;

            var transport = NpcManager.Mono.GetRuntimeTransport(x => x.model.TraderID == playerTrader.EntityID);
            if (transport == null)
            {
                // Boats aren't created on game load for some reason, so create here if necessary
                var transporterEntity = GameData.CreatureEntities.GetByID(playerTrader.Entity.shipCreatureID);
                
                var playerTransport = Player.Staff.CreateTransport(transporterEntity);
                // Tagging the new model with the trader's ID lets later lookups by TraderID find
                // this transport.
                playerTransport.TraderID = playerTrader.EntityID;

                // Only the model exists at this point; the runtime list is refreshed and then
                // searched by reference for the object wrapping that exact model.
                NpcManager.Mono.UpdateRuntimeFromModel();
                transport = NpcManager.Mono.GetRuntimeTransport(runtimeTransport =>
                        ReferenceEquals(runtimeTransport.model, playerTransport));
            }

            // Still null if the refresh produced no runtime object for the new model; nothing
            // further is done in that case.
            if (transport == null)
            {
                return;
            }
            
            if (!transport.HasView)
            {
                // The spawn attempt is not rechecked here, so the arrival behavior is applied
                // whether or not a view now exists.
                transport.TrySpawnView();
            }
            
            var mauiBehaviorDescription = new TradeShipArrivalBehavior(transport, playerTrader, playerTrader.CurrentPort);
            transport.BehaviorController.SetNextBehavior(mauiBehaviorDescription);
            transport.BehaviorController.ApplyNextBehavior();
        }
        
        public void LoadTradeShipArrival([NotNull] PlayerTrader playerTrader)
        {
            // Cleared first, so if no port is available the trader is left with no port instead of
            // a previous one.
            playerTrader.CurrentPort = null;
            var port = GetRandomAvailablePort();
            if (port == null)
            {
                Debug.Log("UNABLE TO FIND A PORT FOR TRADER");
                return;
            }
            playerTrader.CurrentPort = port;

            var transport = NpcManager.Mono.GetRuntimeTransport(x => x.model.TraderID == playerTrader.EntityID);
            if (transport == null)
            {
                // Boats aren't created on game load for some reason, so create here if necessary
                var transporterEntity = GameData.CreatureEntities.GetByID(playerTrader.Entity.shipCreatureID);

                var playerTransport = Player.Staff.CreateTransport(transporterEntity);
                playerTransport.TraderID = playerTrader.EntityID;

                NpcManager.Mono.UpdateRuntimeFromModel();
                transport = NpcManager.Mono.GetRuntimeTransport(runtimeTransport =>
                    ReferenceEquals(runtimeTransport.model, playerTransport));
            }

            if (transport == null)
            {
                return;
            }

            if (!transport.HasView)
            {
                transport.TrySpawnView();
            }

            var mauiBehaviorDescription =
                new TradeShipArrivalBehavior(transport, playerTrader, playerTrader.CurrentPort);
            // Set before the behavior is applied, so it begins from the Arrived flow state instead
            // of its default one.
            mauiBehaviorDescription.FlowState = TradeShipArrivalBehavior.FlowStateEnum.Arrived;

            transport.BehaviorController.SetNextBehavior(mauiBehaviorDescription);
            transport.BehaviorController.ApplyNextBehavior();
            // Called only after the behavior has been applied to the transport.
            mauiBehaviorDescription.SetArrived();
        }

        
        public void StartTradeShipDepart([NotNull] PlayerTrader playerTrader, [NotNull] PlayerBuilding playerBuilding)
        {
            var transport = NpcManager.Mono.GetRuntimeTransport(x => x.model.TraderID == playerTrader.EntityID);
            if (transport == null)
            {
                // Boats aren't created on game load for some reason, so create here if necessary
                var transporterEntity = GameData.CreatureEntities.GetByID(playerTrader.Entity.shipCreatureID);
                
                var playerTransport = Player.Staff.CreateTransport(transporterEntity);
                playerTransport.TraderID = playerTrader.EntityID;

                NpcManager.Mono.UpdateRuntimeFromModel();
                transport = NpcManager.Mono.GetRuntimeTransport(runtimeTransport =>
                    ReferenceEquals(runtimeTransport.model, playerTransport));
            }
            
            if (transport == null)
            {
                return;
            }

            if (!transport.HasView)
            {
                transport.TrySpawnView();
            }
            
            // Unlike the arrival methods, departure requires a view and aborts with an error if
            // spawning failed.
            if (!transport.HasView)
            {
                Debug.LogError("No view for trade ship");
                return;
            }
            
            // Departure also aborts when no professional matches the trader's Prof, even though
            // only the transport receives the new behavior.
            var professional = NpcManager.Mono.GetProfessional(playerTrader.Prof);

            if (professional == null)
            {
                Debug.LogError("No village trader professional ");
                return;
            }

            var mauiBehaviorDescription = new TradeShipDepartBehavior(transport, playerTrader, playerBuilding);
            transport.BehaviorController.SetNextBehavior(mauiBehaviorDescription);
            transport.BehaviorController.ApplyNextBehavior();
        }


        [CanBeNull]
        public PlayerBuilding GetRandomAvailablePort()
        {
            // Borrows a pooled array; it is handed back with Return after the random pick has been
            // read.
            var availablePorts = DynamicArray<IPlacingBuilding>.Lazy.Get();
            Player.Traders.GetAvailablePorts(availablePorts);
            var portBuilding = availablePorts.GetRandom();
            DynamicArray<IPlacingBuilding>.Lazy.Return(ref availablePorts);

            // Null when the available-port list was empty, so callers must check the result.
            if (portBuilding == null)
                return null;

            // Every available port is assumed to also implement IRuntimeBuilding; its
            // PlayerBuildingEntity is what callers store as the trader's port.
            return ((IRuntimeBuilding)portBuilding).PlayerBuildingEntity;
        }
    }
}
