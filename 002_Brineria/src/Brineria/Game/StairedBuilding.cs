/*
 * Builds and rebuilds a storey-type building as a vertical stack of runtime modules that
 * RuntimeBuildingModulePool returns asynchronously. DoLoad restores a saved layout.
 * DoAssembleRandom assembles a ground, a base, floors and a roof from the building entity.
 * DoChange adds or removes floors relative to the previous request and places or creates the roof.
 * Each method returns a promise that waits for the pool callbacks it issued and records its effect
 * in the request's module lists. Storeys are placed by accumulating module heights, each reduced
 * by FLOORS_PENETRATION, and new modules are parented while deactivated.
 */
using System.Collections.Generic;
using System.Linq;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using UnityEngine;
using MonobehaviorExtensions;

namespace Brineria.Game
{
    using CityBuilder.Buildings.Wrappers;
    using CityBuilder.Buildings.Data;

    using Promises;

    using BRARIMEX.Utility;

    public class StairedBuilding : ComplexBuilding
    {
        /// <summary>
        /// Vertical overlap subtracted from every module height when stacking, so each storey
        /// starts 0.005 below the top of the one under it; two modules of height 3 put the second
        /// at 2.995.
        /// </summary>
        private const float FLOORS_PENETRATION = 0.005f;
        
        public StairedBuilding(PlacingWrapper placingWrapper) : base(placingWrapper)
        {
        }

        public override ComplexConstructionType ComplexType
        {
            get
            {
                return ComplexConstructionType.Storey;
            }
        }

        #region | Construction Procedures |

        /// <summary>
        /// Rebuilds the building from request.minimalBuildingModules: every usable entry gets its
        /// own Deferred and pool request, and the returned promise waits for all of them before
        /// stacking.
        /// </summary>
        protected override IPromise DoLoad(BuildingRequest request)
        {
            // 1. Validate the request
            if (request == null) return Defer.Reject("Request is null");
            if (placingWrapper == null) return Defer.Reject("PlacingWrapper is null");
            if (placingWrapper.RootGameObject == null) return Defer.Reject("PlacingWrapper.RootGameObject is null");
            var placingBuilding = placingWrapper.placingBuilding;
            if (placingBuilding == null) return Defer.Reject("PlacingBuilding is null");
            var entity = placingBuilding.BuildingEntity;
            if (entity == null) return Defer.Reject("BuildingEntity is null");
            var layout = request.minimalBuildingModules;
            if (layout == null) return Defer.Reject("PlayerConstructionLayout is null");
            // An empty layout is rejected like a null one, so only a layout with at least one
            // entry reaches the pool requests.
            if (layout.Count == 0) return Defer.Reject("PlayerConstructionLayout has zero modules");

            var building = placingWrapper.placingBuilding.BuildingEntity;

            var promises = new List<IPromise>();
            for (int i = 0, l = layout.Count; i < l ; i++)
            {
                var playerConstructionModule = layout[i];
                // Null entries and entries without a Module are skipped before a Deferred is made,
                // so nothing waits for them.
                if (playerConstructionModule == null) { continue; }
                var moduleEntity = playerConstructionModule.Module; if (moduleEntity == null) { continue; }
                var modulePromise = new Deferred();
                promises.Add(modulePromise);
                RuntimeBuildingModulePool.Get(moduleEntity.name, moduleEntity, building, module =>
                {
                    // A null module from the pool still resolves its Deferred, so one missing
                    // module does not stall WhenAll; it is simply left out of the building.
                    if (module == null)
                    {
                        modulePromise.Resolve();
                        return;
                    }

                    // Carries the saved IndexID over to the runtime module before LoadModule, so
                    // the module enters the building with its saved index.
                    module.IndexID = playerConstructionModule.IndexID;
                    module.GameObject.SetActive(false);
                    request.addedModules.Add(module);
                    LoadModule(module);
                    modulePromise.Resolve();
                });
            }

            // After every module promise resolves, the modules are sorted with
            // IndexRuntimeBuildingModuleComparer and stacked from y = 0: each goes at the running
            // height h, then h grows by its height minus FLOORS_PENETRATION. For heights 1 and 3,
            // the first sits at 0, the second at 0.995, and h ends at 3.99.
            return promises.WhenAll().Transform(this).Tap(complex =>
            {
                Sort.Quick(complex.modules, IndexRuntimeBuildingModuleComparer.Default);
                float h = 0;
                for (int i = 0; i < complex.modules.Count; i++)
                {
                    var module = complex.modules[i];
                    module.GameObject.transform.ChildTo(rootGameObject.transform, Vector3.up * h);
                    h += module.module.height - FLOORS_PENETRATION;
                }
            });
        }

        /// <summary>
        /// Lists the module definitions to build, bottom to top. Without a saved layout it picks a
        /// random Ground, a random Base when floors is at least 1, one NeededModule per floor from
        /// 2 to floors, and a random Roof: floors = 3 yields Ground, Base, floor 2, floor 3, Roof,
        /// while floors = 0 yields only Ground and Roof. With a layout, each entry's Module is
        /// yielded as is, nulls included.
        /// </summary>
        protected IEnumerable<BuildingModule> NeededModules(BuildingRequest request)
        {
            // Colllect the ground part
            if (request.minimalBuildingModules.IsNullOrEmpty())
            {
                var entity = request.buildingEntity.buildingModules;
                yield return entity.GetRandom(x => x.type == BuildingModuleType.Ground);
                if (request.floors >= 1)
                {
                    yield return entity.GetRandom(x => x.type == BuildingModuleType.Base);
                }
                // Floor 1 is the base, so generated floors start at index 2 and NeededModule
                // receives 2..floors.
                for (int i=2; i <= request.floors; i++)
                {
                    yield return NeededModule(i);
                }

                yield return entity.GetRandom(x => x.type == BuildingModuleType.Roof);
            }
            else
            {
                for (int i = 0; i < request.minimalBuildingModules.Count; i++)
                {
                    yield return request.minimalBuildingModules[i].Module;
                }
            }
        }

        /// <summary>
        /// Assembles a building from NeededModules in two stages: localEvent collects one ticket
        /// per pool request, and its handler stacks the parts and opens mainEvent, whose completion
        /// resolves the returned promise.
        /// </summary>
        protected override IPromise DoAssembleRandom(BuildingRequest request)
        {
            Deferred deferred = new Deferred();
            CompositeEvent mainEvent = new CompositeEvent(() => { deferred.Resolve(); });

            // mParts keeps the order of NeededModules; each pool callback writes into its own
            // RequestedParts slot, so the stacking follows that order whatever order the callbacks
            // arrive in.
            List<RequestedParts> mParts = new List<RequestedParts>();
            // addedModules is replaced here, so anything left from an earlier use of the request
            // is dropped.
            request.addedModules = new List<RuntimeBuildingModule>();
            CompositeEvent localEvent = new CompositeEvent(() =>
            {
                // This ticket is taken before mainEvent starts listening and holds it open until
                // the whole stacking loop has run.
                var ticket = mainEvent.GetTicket();
                float accumulatedHeight = 0;
                foreach (var mReqPart in mParts)
                {
                    // Parts whose pool request returned null are skipped and take up no height, so
                    // the part above closes the gap.
                    if (mReqPart.runtimeModule != null)
                    {
                        // Each part sits at its own offset plus the running height, which then
                        // grows by its height minus FLOORS_PENETRATION; with heights 0.5 and 3 and
                        // zero offsets, parts land at 0 and 0.495.
                        Vector3 pos = mReqPart.moduleEntity.offset + Vector3.up * accumulatedHeight;
                        accumulatedHeight += mReqPart.moduleEntity.height - FLOORS_PENETRATION;
                        if (mReqPart.runtimeModule.GameObject)
                        {
                            mReqPart.runtimeModule.GameObject.SetActive(false);
                            mReqPart.runtimeModule.GameObject.transform.ChildTo(rootGameObject, pos);
                        }
                        request.addedModules.Add(mReqPart.runtimeModule);
                        AddModule(mReqPart.runtimeModule, true);
                    }
                }
                ticket.Finished();
                mainEvent.StartListening();
            });
            var modulesNeeded = NeededModules(request).ToList();
            foreach (var module in modulesNeeded)
            {
                // Null definitions, which a layout entry can yield, get no ticket and no slot.
                if (module == null) continue;
                CompositeEventTicket mTicket = localEvent.GetTicket();
                RequestedParts mReqPart = new RequestedParts { moduleEntity = module };
                mParts.Add(mReqPart);
                RuntimeBuildingModulePool.Get(module.name, module, request.buildingEntity, (mod) =>
                {
                    if (mod != null)
                    {
                        mReqPart.runtimeModule = mod;
                    }
                    // The ticket is finished even when the pool returns null, so a failed part
                    // cannot hold back the assembly.
                    mTicket.Finished();
                });
            }


            // Listening starts only after every ticket has been handed out, so the handler cannot
            // run before all requests are issued.
            localEvent.StartListening();
            return deferred;
        }

        /// <summary>
        /// Pairs a requested definition with the runtime module the pool returned for it;
        /// runtimeModule stays null if the pool returned none.
        /// </summary>
        protected class RequestedParts
        {
            public BuildingModule moduleEntity;
            public RuntimeBuildingModule runtimeModule;
        }

        /// <summary>
        /// Rebuilds the stack for a new floor count, comparing request.floors with the previous
        /// request's floors, or with the player building's Floors when there is no previous
        /// request. The three branches keep the count, add floors on top, or remove floors and
        /// report where the roof must go.
        /// </summary>
        protected override IPromise DoChange(BuildingRequest request)
        {
            Deferred deferred = new Deferred();

            var selectedFloors = lastRequest == null ? request.Wrapper.placingBuilding.PlayerBuildingEntity.Floors : lastRequest.floors;
            var floorDifference = request.floors - selectedFloors;

            // Only the first roof found in modules is used in every branch.
            var existingRoof = modules.FirstOrDefault(item=> item.module.type==BuildingModuleType.Roof);
            // Work with equal floors
            if (floorDifference == 0)
            {
                request.addedModules = new List<RuntimeBuildingModule>();
                // Create new Roof
                if (existingRoof == null)
                {

                    // With an equal floor count and no roof yet, the entity's first Roof
                    // definition is fetched and put on top of the last module in modules: at its
                    // local position plus its height minus FLOORS_PENETRATION, or at the origin if
                    // there are no modules.
                    var roof = request.buildingEntity.buildingModules.FirstOrDefault(item => item.type == BuildingModuleType.Roof);
                    // If the entity defines no roof, there is nothing to add and the change resolves.
                    if (roof != null)
                    {
                        RuntimeBuildingModulePool.Get(roof.name, roof, request.buildingEntity, (module) =>
                        {
                            if (module != null)
                            {
                                module.GameObject.SetActive(false);
                                var refMod = modules.LastOrDefault();
                                Vector3 refPos = refMod != null ? refMod.GameObject.transform.localPosition : Vector3.zero;
                                var refHeight = refMod != null ? refMod.module.height - FLOORS_PENETRATION : 0f;
                                var newPos = refPos + Vector3.up*refHeight;
                                module.GameObject.transform.ChildTo(rootGameObject, newPos);
                                AddModule(module, true);
                                request.addedModules.Add(module);
                                deferred.Resolve();
                            }
                            else
                            {
                                // A null roof from the pool rejects the whole change.
                                deferred.Reject("Unable to work thru request with equal floors. Unable to get roof by path " + roof.name);
                            }
                        });
                    }
                    else
                    {
                        deferred.Resolve();
                    }
                }
                // Just set roof to right position
                else
                {
                    // An existing roof is placed back on the last non-roof module and listed in
                    // addedModules although it was not newly created.
                    var refMod = modules.LastOrDefault(item => item.module.type != BuildingModuleType.Roof);
                    Vector3 refPos = refMod != null ? refMod.GameObject.transform.localPosition : Vector3.zero;
                    var refHeight = refMod != null ? refMod.module.height - FLOORS_PENETRATION : 0f;
                    var newPos = refPos + Vector3.up * refHeight;
                    existingRoof.GameObject.transform.ChildTo(rootGameObject, newPos);
                    request.addedModules.Add(existingRoof);
                    deferred.Resolve();
                }
                return deferred;
            }

            // Add floors
            if (floorDifference > 0)
            {
                // Adding floors needs a non-roof module to build on; without one the change
                // rejects before any pool request is made.
                var lLastModule = modules.LastOrDefault(item => (item.module.type != BuildingModuleType.Roof));
                if (lLastModule == null)
                {
                    deferred.Reject("ERROR: Unable to get the last non-roof module of the building");
                    return deferred;
                }
                Vector3 lPos = lLastModule.GameObject.transform.localPosition;
                // Stacking starts at the top of that module: y 3.99 with height 3 gives 3.99 + 3 -
                // 0.005 = 6.985.
                var mAccumulatedHeight = lPos.y + lLastModule.module.height - FLOORS_PENETRATION;
                var mCompositeEvent = new CompositeEvent(() => { deferred.Resolve(); });
                request.addedModules = new List<RuntimeBuildingModule>();
                // Floors selectedFloors + 1 through request.floors are added, with one ticket
                // each. NeededModule never returns a Base, so going up from 0 floors adds a Floor
                // definition for floor 1.
                for (var i = selectedFloors + 1; i <= request.floors; ++i)
                {
                    CompositeEventTicket mTicket = mCompositeEvent.GetTicket();
                    var mNewModule = NeededModule(i);
                    if (mNewModule == null)
                    {
                        Debug.Log("ERROR: Unable to get floor by index " + i + " for building " + request.buildingEntity.Name);
                        mTicket.Finished();
                        continue;
                    }
                    // mHeight and mIndex copy the loop values for the callback, because
                    // mAccumulatedHeight keeps advancing before the pool answers.
                    var mHeight = mAccumulatedHeight;
                    var mIndex = i;
                    RuntimeBuildingModulePool.Get(mNewModule.name, mNewModule, request.buildingEntity, (module) =>
                    {
                        if (module != null)
                        {
                            module.GameObject.SetActive(false);
                            // Added floors get IndexID -1 rather than a layout index.
                            module.IndexID = -1;
                            Vector3 mNewRefPos = mNewModule.offset + Vector3.up*mHeight;
                            module.GameObject.transform.ChildTo(rootGameObject, mNewRefPos);
                            AddModule(module, true);
                            request.addedModules.Add(module);
                            mTicket.Finished();
                        }
                        else
                        {
                            Debug.Log("ERROR: Unable to get floor by index " + mIndex + " for building " + request.buildingEntity.Name);
                            mTicket.Finished();
                        }
                    });
                    // The height advances as soon as the request is made, so a floor whose pool
                    // request later returns null still leaves its space empty. Continuing the
                    // example with two floors of height 3: floors land at 6.985 and 9.98, and the
                    // roof at 12.975.
                    mAccumulatedHeight += mNewModule.height  - FLOORS_PENETRATION;
                }
                if (existingRoof != null)
                {
                    // An existing roof is moved at once to its offset plus the final height. Its
                    // new world position is recorded together with it in movedPositions and
                    // movedModules, lists that this method expects the request to provide.
                    var pos = existingRoof.module.offset + Vector3.up*mAccumulatedHeight;
                    existingRoof.GameObject.transform.ChildTo(rootGameObject, pos);
                    request.movedPositions.Add(existingRoof.GameObject.transform.position);
                    request.movedModules.Add(existingRoof);
                }
                else
                {
                    // Without a roof, a new one is fetched under its own ticket, so the promise
                    // also waits for it; its callback reads mAccumulatedHeight after the loop,
                    // when the value no longer changes.
                    var mTick = mCompositeEvent.GetTicket();
                    var roof = request.buildingEntity.buildingModules.FirstOrDefault(item => item.type == BuildingModuleType.Roof);
                    if (roof != null)
                    {
                        RuntimeBuildingModulePool.Get(roof.name, roof, request.buildingEntity, (module) =>
                        {
                            if (module != null)
                            {
                                module.GameObject.SetActive(false);
                                var newpos = roof.offset + Vector3.up*mAccumulatedHeight;
                                module.GameObject.transform.ChildTo(rootGameObject, newpos);
                                request.addedModules.Add(module);
                                AddModule(module, false);
                                mTick.Finished();
                            }
                            else
                            {
                                mTick.Finished();
                                Debug.Log("Unable to work thru request with equal floors. Unable to get roof by path " + roof.name);
                            }
                        });
                    }
                    else
                    {
                        mTick.Finished();
                    }
                }
                // Opened after all floor and roof tickets are taken, so the deferred resolves only
                // when every one of them has finished.
                mCompositeEvent.StartListening();
            }
            // Remove floors
            else
            {
                float accumulatedHeight = 0;
                request.removedModules = new List<RuntimeBuildingModule>();
                // Removes storeys from the top down. For storey i, modules is scanned and the i-th
                // Base or Floor module in list order is removed; going from 4 floors to 2 removes
                // the 4th, then the 3rd. Starting from the highest i keeps the lower counts valid
                // after each removal.
                for (int i = selectedFloors; i > request.floors; i--)
                {
                    var accumulator = 0;
                    for (var j = 0; j < modules.Count; j++)
                    {
                        var module = modules[j];
                        if (module.module.type != BuildingModuleType.Base && module.module.type != BuildingModuleType.Floor) continue;
                        accumulator++;
                        if (accumulator != i) continue;
                        request.removedModules.Add(module);
                        RemoveModule(module);
                        // The removed heights, each minus FLOORS_PENETRATION, add up to how far
                        // the roof has to drop.
                        accumulatedHeight += module.module.height - FLOORS_PENETRATION;
                    }
                }

                if (existingRoof != null)
                {
                    // The roof is not moved here. Only its target world position, lowered by the
                    // removed height, is recorded together with it in movedPositions and
                    // movedModules.
                    var newAltitude = existingRoof.GameObject.transform.position.y - accumulatedHeight;
                    request.movedPositions.Add(new Vector3(existingRoof.GameObject.transform.position.x, newAltitude, existingRoof.GameObject.transform.position.z));
                    request.movedModules.Add(existingRoof);
                }
                deferred.Resolve();
            }
            return deferred;
        }

        #endregion

        #region Floors

        /// <summary>
        /// Maps a storey index to a definition: 1 gives the entity's Base, a higher index gives the
        /// Floor with exactly that index, and 0 or below gives null.
        /// </summary>
        protected BuildingModule NeedeModule(int index)
        {
            List<BuildingModule> modules = Wrapper.placingBuilding.BuildingEntity.buildingModules;
            if (index == 1)
            {
                return modules.TryFind(x => x.type == BuildingModuleType.Base);
            }
            if (index > 1)
            {
                return modules.TryFind(x => x.type == BuildingModuleType.Floor && x.index == index);
            }
            return null;
        }

        /// <summary>
        /// Returns the Floor definition whose index equals floor and falls back to a random Floor
        /// when none matches; unlike NeedeModule, it never returns a Base.
        /// </summary>
        protected override BuildingModule NeededModule(int floor)
        {
            BuildingEntity building = Wrapper.placingBuilding.BuildingEntity;
            List<BuildingModule> buildingModules = building.buildingModules;
            BuildingModule module = buildingModules.TryFind((BuildingModule x) => x.type == BuildingModuleType.Floor && x.index == floor);
            if (module == null)
            {
                module = buildingModules.GetRandom((BuildingModule x) => x.type == BuildingModuleType.Floor);
            }
            return module;
        }

        #endregion
    }
}
