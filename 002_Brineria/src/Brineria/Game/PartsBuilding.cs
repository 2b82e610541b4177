/*
 * Builds a structure from separate modules stacked by floor, on top of the ComplexBuilding base.
 * DoLoad restores a saved layout from the request's minimal module list. DoAssembleRandom fetches
 * Ground plus one Module per floor for a fresh building, and DoChange adds or removes upper
 * modules when the floor count changes. Modules arrive from RuntimeBuildingModulePool through
 * callbacks, so each method returns a promise that settles only after the pending fetches report
 * back. Each method records what it added or removed on the request.
 */
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using Promises;
using BRARIMEX;
using UnityEngine;
using MonobehaviorExtensions;

namespace Brineria.Game
{
    public class PartsBuilding : ComplexBuilding
    {
        public PartsBuilding(PlacingWrapper placingWrapper) : base(placingWrapper)
        {

        }

        public override ComplexConstructionType ComplexType => ComplexConstructionType.Parts;

        /// <summary>
        /// On the first floor this yields the Ground module (if present), and on each floor the
        /// Module whose index equals the floor number. For example, 2 floors give Ground, Module 1,
        /// Module 2.
        /// </summary>
        protected IEnumerable<BuildingModule> NeededModules(BuildingRequest request)
        {
            // Ground is looked up on every pass but yielded only on the first. A missing Module
            // for some index is skipped without stopping later floors.
            for (var i = 0; i < request.floors; i++)
            {
                var needed = Wrapper.placingBuilding.BuildingEntity.buildingModules.FirstOrDefault(item => item.type == BuildingModuleType.Ground);
                if (needed != null && i == 0)
                    yield return needed;

                needed = Wrapper.placingBuilding.BuildingEntity.buildingModules.FirstOrDefault(item => item.type == BuildingModuleType.Module && item.index == i + 1);
                if (needed != null)
                    yield return needed;
            }
        }

        /// <summary>
        /// Returns null when no Module has that index; DoChange then finishes that floor's ticket
        /// without loading anything.
        /// </summary>
        protected override BuildingModule NeededModule(int index)
        {
            return Wrapper.placingBuilding.BuildingEntity.buildingModules.FirstOrDefault(item => item.type == BuildingModuleType.Module && item.index == index);
        }

        protected override IPromise DoLoad(BuildingRequest request)
        {
            // Each missing link rejects with its own message before anything is created or
            // parented.
            if (request == null) return Defer.Reject("Request is null");
            if (placingWrapper == null) return Defer.Reject("PlacingWrapper is null");
            if (placingWrapper.RootGameObject == null) return Defer.Reject("PlacingWrapper.RootGameObject is null");
            var building = placingWrapper.placingBuilding;
            if (building == null) return Defer.Reject("PlacingBuilding is null");
            var entity = building.BuildingEntity;
            if (entity == null) return Defer.Reject("BuildingEntity is null");
            var minBuidingModules = request.minimalBuildingModules;
            if (minBuidingModules == null) return Defer.Reject("PlayerConstructionLayout is null");
            if (minBuidingModules.Count == 0) return Defer.Reject("PlayerConstructionLayout has zero modules");
            // The root is created once, named after the entity, and reused on later loads. It is
            // parented under the wrapper's root every time.
            if (rootGameObject == null)
                rootGameObject = new GameObject(entity.Name);
            rootGameObject.ChildTo(placingWrapper.RootGameObject);
            List<RuntimeBuildingModule> retVal = new List<RuntimeBuildingModule>();
            var promises = new List<IPromise>();
            for (int i = 0, iMax = minBuidingModules.Count; i < iMax; i++)
            {
                var playerConstructionModule = minBuidingModules[i];
                // Null entries and entries without a Module get no promise, so they never hold up
                // WhenAll.
                if (playerConstructionModule == null)
                    continue;
                var module = playerConstructionModule.Module;
                if (module == null)
                    continue;
                // One Deferred per fetched module, resolved on every path through the callback, so
                // WhenAll completes once all pool callbacks have run.
                var promise = new Deferred();
                promises.Add(promise);
                RuntimeBuildingModulePool.Get(module.name, module, entity, runtimeModule =>
                {
                    if (runtimeModule == null)
                    {
                        promise.Resolve();
                        return;
                    }

                    // Copies the saved IndexID onto the runtime module, which is recorded even if
                    // it has no GameObject. request.addedModules must already exist, because
                    // DoLoad does not create it.
                    runtimeModule.IndexID = playerConstructionModule.IndexID;
                    retVal.Add(runtimeModule);
                    request.addedModules.Add(runtimeModule);
                    if (runtimeModule.GameObject == null)
                    {
                        promise.Resolve();
                        return;
                    }
                    // The module stays inactive while it is parented to the building root and
                    // handed to LoadModule.
                    runtimeModule.GameObject.SetActive(false);
                    runtimeModule.GameObject.transform.ChildTo(rootGameObject.transform);
                    LoadModule(runtimeModule);
                    promise.Resolve();
                });
            }

            return PromiseHelpers.WhenAll(promises);
        }

        protected override IPromise DoAssembleRandom(BuildingRequest request)
        {
            var deferred = new Deferred();

            // Resolves the returned promise once every ticket taken below has finished.
            var mCompositeEvent = new CompositeEvent(() => { deferred.Resolve(); });
            BuildingModuleParser.GetByID(request.buildingEntity.ID, entity =>
            {
                request.addedModules = new List<RuntimeBuildingModule>();

                // ToList materializes the yielded sequence before any fetch starts, and m0 gives
                // each callback its own module reference.
                foreach (var m in NeededModules(request).ToList())
                {
                    if (m == null) continue;
                    var mTicket = mCompositeEvent.GetTicket();
                    var m0 = m;
                    RuntimeBuildingModulePool.Get(m.AdjustedName(request.buildingEntity), m0, request.buildingEntity,
                        module =>
                        {
                            // A module is listed in addedModules even without a GameObject or
                            // root. Only modules that have both go through AddModule and get
                            // parented.
                            if (module != null)
                            {
                                request.addedModules.Add(module);
                                if (module.GameObject && rootGameObject)
                                {
                                    AddModule(module);
                                    module.GameObject.transform.ChildTo(rootGameObject.transform);
                                }
                            }

                            // Finished on every path, including a null module, so the composite
                            // event can complete.
                            mTicket.Finished();
                        });
                }
            });

            mCompositeEvent.StartListening();
            return deferred;
        }

        protected override IPromise DoChange(BuildingRequest request)
        {
            var deferred = new Deferred();
            request.addedModules = new List<RuntimeBuildingModule>();
            request.removedModules = new List<RuntimeBuildingModule>();
            var compositeEvent = new CompositeEvent(() => deferred.Resolve());

            // Floor count before this change: the previous request's floors, or on the first
            // change the player's saved floor count.
            var lastFloorCount = (lastRequest != null)
                ? lastRequest.floors
                : request.Wrapper.placingBuilding.PlayerBuildingEntity.Floors;

            // Example: going from 2 to 4 floors gives delta 2 and loads the Modules with index 3
            // and 4. Going from 4 to 2 removes indexes 4 and 3. A delta of zero takes the removal
            // branch, loops zero times and resolves at once.
            var delta = request.floors - lastFloorCount;
            if (delta > 0)
            {
                request.addedModules = new List<RuntimeBuildingModule>();
                for (var currentFloors = lastFloorCount + 1; currentFloors <= request.floors; currentFloors++)
                {
                    // Every added floor takes a ticket, and a floor without a Module finishes its
                    // ticket straight away, so tickets always match the floors added.
                    var mTicket = compositeEvent.GetTicket();
                    var moduleToAdd = NeededModule(currentFloors);
                    if (moduleToAdd != null)
                        RuntimeBuildingModulePool.Get(moduleToAdd.AdjustedName(request.buildingEntity), moduleToAdd,
                            request.buildingEntity, module =>
                            {
                                if (module != null)
                                {
                                    request.addedModules.Add(module);
                                    if (module.GameObject)
                                    {
                                        module.GameObject.transform.ChildTo(rootGameObject.transform);
                                        // New floors are parented, left inactive, and passed to
                                        // AddModule with its second argument set to true.
                                        module.GameObject.SetActive(false);
                                        AddModule(module, true);
                                    }
                                }

                                mTicket.Finished();
                            });
                    else
                        mTicket.Finished();
                }

                // Listening starts only after every floor in the loop has taken its ticket.
                compositeEvent.StartListening();
            }
            else
            {
                for (var currentFloors = lastFloorCount; currentFloors > request.floors; currentFloors--)
                {
                    // Removal is synchronous. For each floor, the first loaded module whose Module
                    // index matches is taken out, and floors without one are skipped.
                    var module = modules.FirstOrDefault(item => item.module.index == currentFloors);
                    if (module == null)
                        continue;
                    request.removedModules.Add(module);
                    RemoveModule(module);
                }

                deferred.Resolve();
            }

            return deferred;
        }
    }
}
