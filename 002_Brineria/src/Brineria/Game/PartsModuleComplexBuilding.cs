/*
 * Assembles, rebuilds and loads a multi-part building from pooled runtime modules, and each path
 * returns a promise that resolves once every pooled request has called back. DoAssembleRandom
 * picks the module entry whose index equals the requested floor count, parents it under
 * rootGameObject and records it in request.addedModules. DoChange records decor placement from the
 * current modules, rebuilds through DoAssembleRandom, then reapplies that placement to the first
 * new module. DoLoad checks the wrapper chain, then pulls every saved minimal module from the pool
 * and hands each one, hidden, to LoadModule.
 */
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using Brineria.Data;
using MonobehaviorExtensions;
using Promises;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game
{
    /// <summary>
    /// Building variant that maps a floor count to one Module-type entry, rather than stacking one
    /// module per floor.
    /// </summary>
    public class PartsModuleComplexBuilding : ComplexBuilding
    {
        #region Constructor
        public PartsModuleComplexBuilding(CityBuilder.Buildings.Wrappers.PlacingWrapper placingWrapper) : base(placingWrapper)
        {
        }
        #endregion
        #region Properties
        /// <summary>
        /// Reports no specific complex construction type.
        /// </summary>
        public override ComplexConstructionType ComplexType { get { return ComplexConstructionType.None; } }
        #endregion
        #region Override Methods
        /// <summary>
        /// The returned promise resolves only after the parser callback has run and every pooled
        /// Get callback has resolved its own promise, including callbacks that got no module.
        /// </summary>
        protected override IPromise DoAssembleRandom(BuildingRequest request)
        {
            Deferred deferred = new Deferred();

            BuildingModuleParser.GetByID(request.buildingEntity.ID, (BuildingEntity entity) =>
            {
                List<IPromise> promises = new List<IPromise>();

                // A fresh list is made on every assembly, so modules recorded by an earlier
                // request are not carried over.
                request.addedModules = new List<RuntimeBuildingModule>();

                foreach (BuildingModule neededModule in NeededModules(request))
                {
                    // NeededModules yields null when no entry matches the floor count, and that
                    // case adds no promise.
                    if (neededModule == null) continue;

                    Deferred promise = new Deferred();

                    promises.Add(promise);

                    var localModule = neededModule;
                    RuntimeBuildingModulePool.Get(neededModule.AdjustedName(request.buildingEntity), localModule, request.buildingEntity, (RuntimeBuildingModule module) =>
                    {
                        // If the root was cleared or the pool returned nothing, the promise still
                        // resolves, so WhenAll cannot stall on a missing module.
                        if (this.rootGameObject != null && module != null)
                        {
                            module.GameObject.transform.ChildTo(this.rootGameObject);

                            AddModule(module, true);
                            request.addedModules.Add(module);

                            promise.Resolve();
                        }
                        else
                        {
                            promise.Resolve();
                        }
                    });
                }

                // Resolves the outer deferred only after all per-module promises finish.
                PromiseHelpers.WhenAll(promises).Done(deferred.Resolve);
            });

            return deferred;
        }

        /// <summary>
        /// Rebuilds the building for a new floor count while keeping the chosen decor view on each
        /// decor point.
        /// </summary>
        protected override IPromise DoChange(BuildingRequest request)
        {
            // With an unchanged floor count, nothing is torn down and the promise resolves at
            // once.
            if (request.floors == Wrapper.placingBuilding.PlayerBuildingEntity.Floors)
            {
                return Defer.Resolve();
            }

            // Three parallel lists are filled in the same order, so decorStates[i] belongs to
            // pointNames[i]. They are read before Utilize() and the layout clear, so the choices
            // can be reapplied to the new module.
            var decors = modules.SelectMany(x => x.decors).ToList();
            var pointNames = decors.Select(x => x.PointEntity.name).ToList();
            var decorStates = decors.Select(x => x.CurrentViewIndex).ToList();

            Utilize();

            var playerLayout = Wrapper.placingBuilding.PlayerBuildingEntity.Layout;
            playerLayout.Modules.TryClear();

            return DoAssembleRandom(request).ThenPerformAction(() =>
            {
                var firstModule = modules.FirstOrDefault();

                if (firstModule == null)
                {
                    return;
                }

                // Example: decors on points "a" and "b" showing views 2 and 0 lead to the new
                // module's "a" slot being switched to view 2 and "b" to view 0. Names the new
                // module does not define are skipped.
                for (int i = 0; i < pointNames.Count; i++)
                {
                    var pointName = pointNames[i];
                    // Points are matched by name and not by reference, because the new module
                    // comes with its own point entities.
                    var modulePoint = firstModule.module.entity.GetDecorPoint(pointName);

                    if (modulePoint == null)
                    {
                        continue;
                    }

                    var decor = AssignDecorToSlot(firstModule, modulePoint);

                    if (decor == null)
                    {
                        continue;
                    }

                    decor.SwitchState(0, decorStates[i], false);
                }
            });
        }

        /// <summary>
        /// Looks in the placing building's own entity for the first Module-type entry whose index
        /// equals the given floor.
        /// </summary>
        protected override BuildingModule NeededModule(int floor)
        {
            var modules = Wrapper.placingBuilding.BuildingEntity.buildingModules;
            return modules.FirstOrDefault(item => item.type == BuildingModuleType.Module && item.index == floor);
        }

        /// <summary>
        /// Always yields exactly one element, and that element is null when no Module-type entry
        /// has an index equal to request.floors.
        /// </summary>
        protected IEnumerable<BuildingModule> NeededModules(BuildingRequest request)
        {
            yield return request.buildingEntity.buildingModules.FirstOrDefault(item => item.type == BuildingModuleType.Module && item.index == request.floors);
        }

        /// <summary>
        /// Loads a saved layout. Every missing piece in the wrapper, building or request chain
        /// rejects with a message, and nothing has been created by that point.
        /// </summary>
        protected override IPromise DoLoad(BuildingRequest request)
        {
            if (request == null)
            {
                return Defer.Reject("Request is null");
            }

            if (this.placingWrapper == null)
            {
                return Defer.Reject("PlacingWrapper is null");
            }

            if (this.placingWrapper.RootGameObject == null)
            {
                return Defer.Reject("PlacingWrapper.RootGameObject is null");
            }

            var placingBuilding = this.placingWrapper.placingBuilding;

            if (placingBuilding == null)
            {
                return Defer.Reject("PlacingBuilding is null");
            }

            var constructionData = placingBuilding.BuildingEntity;

            if (constructionData == null)
            {
                return Defer.Reject("BuildingEntity is null");
            }

            var minimalBuildingModules = request.minimalBuildingModules;

            if (minimalBuildingModules == null)
            {
                return Defer.Reject("PlayerConstructionLayout is null");
            }

            if (minimalBuildingModules.Count == 0)
            {
                return Defer.Reject("PlayerConstructionLayout has zero modules");
            }

            // The root is created lazily and reused on later loads, and it is parented under the
            // wrapper's root on every call.
            if (this.rootGameObject == null)
            {
                this.rootGameObject = new GameObject(constructionData.Name);
            }

            this.rootGameObject.ChildTo(this.placingWrapper.RootGameObject);

            #region PrepareHolders

            List<IPromise> promises = new List<IPromise>();

            // Null entries and entries without module data are skipped and add no promise.
            for (int i = 0, j = minimalBuildingModules.Count; i < j; ++i)
            {
                var playerConstructionModule = minimalBuildingModules[i];

                if (playerConstructionModule == null)
                {
                    continue;
                }

                var data = playerConstructionModule.Module;

                if (data == null)
                {
                    continue;
                }

                Deferred promise = new Deferred();

                promises.Add(promise);

                RuntimeBuildingModulePool.Get(data.name, data, constructionData,
                    (RuntimeBuildingModule module) =>
                    {
                        if (module == null)
                        {
                            promise.Resolve();
                            return;
                        }

                        // Copies the saved slot's IndexID so the runtime module can be matched
                        // back to its layout entry.
                        module.IndexID = playerConstructionModule.IndexID;

                        request.addedModules.Add(module);

                        if (module.GameObject == null)
                        {
                            promise.Resolve();
                            return;
                        }

                        // Modules are added while inactive and then passed to LoadModule. A module
                        // that has no GameObject is still recorded in addedModules but is not
                        // loaded.
                        module.GameObject.SetActive(false);
                        module.GameObject.transform.ChildTo(this.rootGameObject.transform);

                        LoadModule(module);

                        promise.Resolve();
                    });
            }

            #endregion

            // Resolves when every pool callback has resolved its promise.
            return PromiseHelpers.WhenAll(promises);
        }
        #endregion
    }
}
