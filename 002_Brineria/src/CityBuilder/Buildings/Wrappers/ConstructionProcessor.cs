/*
 * Builds up and tears down a stacked construction site under a building's GameObject. Each piece
 * comes from the same chain: ConstructionSiteAssemblyLogic picks the setup that follows the last
 * registered element, ConstructionSiteResourceTools turns it into a resource path, and the loaded
 * element is parented under constructionRoot at currentHeight, which then grows by the element's
 * offsetHeight. StartConstructionSite, StartUpgrade and UpdateConstructionToMatchModules differ
 * mainly in when they stop adding pieces, and RemoveConstruction takes everything down again.
 * ConstructionElements and currentHeight are shared state, and only RegisterConstructionElement,
 * UnregisterConstructionElement and RemoveConstruction change them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using MonobehaviorExtensions;
using Brineria;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.Waypoints;
using Brineria.ResourceSystem;
using Promises;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CityBuilder.Buildings.Wrappers
{
    [Serializable]
    public class ConstructionProcessor
    {
        /// <summary>
        /// The building object that constructionRoot is parented under; it is set once in the
        /// constructor.
        /// </summary>
        public readonly GameObject buildingRoot;
        public GameObject constructionRoot;
        /// <summary>
        /// A snapshot that changes only when UpdateColliders runs, so it goes stale as pieces are
        /// added or removed.
        /// </summary>
        public List<Collider> constructionColliders = new List<Collider>();
        public List<ConstructionElement> ConstructionElements = new List<ConstructionElement>();
        public readonly IPlacingBuilding placingBuilding;

        /// <summary>
        /// The local height at which the next piece is placed, equal to the sum of offsetHeight of
        /// the registered pieces; RemoveConstruction resets it to 0.
        /// </summary>
        public float currentHeight;

        /// <summary>
        /// This is both the tolerance that ends a pass in UpdateConstructionToMatchModules and the
        /// Parts height below which GetModulesHeight falls back to 10.
        /// </summary>
        public const float ALLOWED_DIFF = 3f;

        /// <summary>
        /// The name of the child transform that OnLastFloorFinished switches on in each piece.
        /// </summary>
        public const string CONTRACT_READY = "C_R";
        
        /// <summary>
        /// Enumerates every collider under constructionRoot, inactive ones included, and yields
        /// nothing once constructionRoot is null or destroyed, because of Unity's bool conversion.
        /// </summary>
        protected IEnumerable<Collider> colliders
        {
            get
            {
                if (constructionRoot)
                {
                    var array = constructionRoot.GetComponentsInChildren<Collider>(true);
                    for (var i = 0; i < array.Length; i++)
                    {
                        var collider = array[i];
                        yield return collider;
                    }
                }
            }
        }

        public ConstructionProcessor(GameObject rootGo, IPlacingBuilding placing)
        {
            buildingRoot = rootGo;
            placingBuilding = placing;
            // Pieces live under their own child object, so they can be moved or cleared without
            // touching the building's other children.
            constructionRoot = new GameObject("ConstructionRoot");
            constructionRoot.transform.ChildTo(buildingRoot);
        }

        public void UpdateColliders()
        {
            constructionColliders = colliders.ToList();
        }

        /// <summary>
        /// Returns null, meaning there is no routine to run, for a null request or when state is
        /// false. onlyBaseConstruction gives ground plus base only; any other request builds up to
        /// request.height. The other request fields are not read here.
        /// </summary>
        public IEnumerator ExecuteSideConstructionRoutine(ConstructionRequest request)
        {
            if (request == null) return null;
            if (request.state)
            {
                if (request.onlyBaseConstruction)
                {
                    return StartConstructionSite();
                }
                return StartUpgrade(request.height).AsProxy();
            }
            return null;
        }

        public float MinfloorsBuildingHeight
        {
            get
            {
                return GetBuildingHeight(true);
            }
        }
        /// <summary>
        /// Null entries are dropped, such as a Parts module that FirstOrDefault did not find.
        /// includeRoof false also drops Roof modules.
        /// </summary>
        private float GetBuildingHeight(bool includeRoof = true)
        {
            var playerBuilding = placingBuilding.PlayerBuildingEntity;

            var modules = NeededModules(playerBuilding)
                .Where(item => item != null && (includeRoof || item.type != BuildingModuleType.Roof))
                .ToList();
            
            return GetModulesHeight(modules);
        }

        /// <summary>
        /// Storey modules stack, so their heights are summed; Parts modules stand side by side, so
        /// the tallest counts. For example, a Parts maximum of 2 is under ALLOWED_DIFF and yields
        /// 10, while a maximum of 6 yields 6. Any other construction type yields 0.
        /// </summary>
        protected float GetModulesHeight(List<BuildingModule> modules)
        {
            var buildingEntity = placingBuilding.BuildingEntity;

            switch (buildingEntity.buildingConstructionType)
            {
                case ComplexConstructionType.Storey:
                    return modules.GetSum(x => x.height);

                case ComplexConstructionType.Parts:
                    var modulesHeight = modules.GetMax(x => x.height);
                    return Math.Abs(modulesHeight) < ALLOWED_DIFF ? 10f : modulesHeight;
            }

            return 0;
        }

        public int ConstructionPartCount
        {
            get
            {
                return ConstructionElements.Count;
            }
        }

        /// <summary>
        /// GetNext chooses from the last registered element, so the second piece follows the first
        /// only after the first has been registered; if the first fails to load, the same setup is
        /// chosen again.
        /// </summary>
        public IEnumerator StartConstructionSite()
        {
            #region add ground part

            var ground = GetNext();
            yield return AddConstructionElement(ground).AsProxy();

            #endregion //add ground part

            #region add base part

            var baseFloor = GetNext();
            yield return AddConstructionElement(baseFloor).AsProxy();

            #endregion //add base part
        }

        /// <summary>
        /// Adds pieces until currentHeight reaches the target and can overshoot by one piece. For
        /// example, with base offset 3, floors of 3 and a target of 10, the height goes 3, 6, 9, 12
        /// and then stops. The loop also stops early when no next setup exists or a piece fails to
        /// load.
        /// </summary>
        public IEnumerator StartUpgrade(float heightFunction)
        {
            #region add ground part

            var ground = GetNext();
            yield return AddConstructionElement(ground).AsProxy();

            #endregion //add ground part

            #region add base part

            var baseFloor = GetNext();
            yield return AddConstructionElement(baseFloor).AsProxy();

            #endregion //add base part

            #region add floor parts || add module parts 

            var neededHeight = heightFunction;

            while (currentHeight < neededHeight)
            {
                var element = GetNext();
                if (element == null)
                    yield break;
                yield return AddConstructionElement(element);
                if (element.elementReference.Status == ResourceStatus.Error)
                    yield break;
            }

            #endregion //add floor parts || add module parts
        }

        /// <summary>
        /// A throwaway list and upgrade false mean the pieces of the last pass trigger
        /// OnLastFloorFinished instead of being collected.
        /// </summary>
        public IEnumerator FinishBaseConstruction()
        {
            yield return
            UpdateConstructionToMatchModules(placingBuilding.PlayerBuildingEntity, new List<ConstructionElement>(), false);
        }

        /// <summary>
        /// Rejects when the assembly logic has no next setup; otherwise the promise resolves to the
        /// same element once the add routine ends.
        /// </summary>
        public IPromise<ConstructionElement> AddFloor()
        {
            var element = GetNext();
            if (element == null)
                return Defer.Reject<ConstructionElement>("UNABLE_TO_ADD_CONSTRUCTION_ELEMENT");

            return AddConstructionElement(element).AsPromise().Transform(element);
        }

        /// <summary>
        /// Sets a height target for this pass in proportion to built floors. For example, a final
        /// height of 30, 5 floors needed and Floors 1 give currentFloors 2 and a target of 12. When
        /// currentFloors exceeds the floors needed, the full height is used, which also skips the
        /// division when floorsWeNeed is 0 and Floors is not negative.
        /// </summary>
        public IEnumerator UpdateConstructionToMatchModules(PlayerBuilding playerBuilding, List<ConstructionElement> constructionElements, bool upgrade)
        {
            var floorsWeNeed = playerBuilding.Layout.GetFloors();
            var currentFloors = playerBuilding.Floors + 1;

            var finalHeight = GetBuildingHeight();

            var lastUpdate = currentFloors > floorsWeNeed;

            float heightThisIteration;

            if (lastUpdate)
            {
                heightThisIteration = finalHeight;
            }
            else
            {
                heightThisIteration = finalHeight * currentFloors / floorsWeNeed;
            }

            // The do-while always adds at least one piece. A Ground piece never ends the loop, and
            // the pass stops once currentHeight is within ALLOWED_DIFF of the target; for example,
            // at height 9 with a target of 12, 9 + 3 is not below 12, so it stops.
            ConstructionElement next;
            do
            {
                next = GetNext();
                if (next == null)
                    yield break;

                yield return AddConstructionElement(next);

                var errorStatus = next.elementReference.Status == ResourceStatus.Error;

                // A piece that failed to load stops the whole pass, because nothing can be
                // stacked without it.
                if (errorStatus)
                    yield break;

                // In the final non-upgrade pass, OnLastFloorFinished runs after every piece added,
                // each time over all registered pieces.
                if (!lastUpdate || upgrade)
                    constructionElements.Add(next);
                else
                    OnLastFloorFinished(); 
            } while (next.constructionElementSetup.type == ConstructionElementType.Ground || currentHeight + ALLOWED_DIFF < heightThisIteration); //max diff ALLOWED_DIFF meters
        }

        /// <summary>
        /// Pieces are sorted, detached and slid down by currentHeight. Clearing the list and
        /// currentHeight before the removal routines means UnregisterConstructionElement no longer
        /// finds them and does not subtract their heights a second time.
        /// </summary>
        public IEnumerator RemoveConstruction()
        {
            SortConstructionElements();

            for (var i = 0; i < ConstructionElements.Count; i++)
            {
                var element = ConstructionElements[i];
                var transform = element.gameObject.transform;

                // Detaching first makes the slide happen in world space, away from
                // constructionRoot, which is reset to zero just below.
                transform.parent = null;

                transform.LinearSmoothMove(transform.position, transform.position - Vector3.up * currentHeight,
                    2f);
            }

            // A copy is taken because the list is cleared before the pieces finish disappearing.
            var elements = ConstructionElements.ToArray();
            ConstructionElements.Clear();

            currentHeight = 0;
            constructionRoot.transform.localPosition = Vector3.zero;

            HighlightService.HighlightOff(placingBuilding.PlayerBuildingEntity);

            // Going backwards over the sorted copy removes the highest piece first and the ground
            // last.
            for (var i = elements.Length - 1; i >= 0; i--)
            {
                yield return RemoveElement(elements[i]).AsProxy();
            }
        }

        /// <summary>
        /// A piece is registered only after its resource has loaded, so it is placed at the current
        /// top and only then raises currentHeight. A piece that fails is never registered and
        /// leaves currentHeight unchanged; callers check its Status to stop stacking.
        /// </summary>
        protected IEnumerator AddConstructionElement(ConstructionElement element)
        {
            SortConstructionElements();

            if (element == null)
                yield break;

            // Waits for the resource load to finish; an element whose status never leaves Void
            // blocks this routine for good.
            while (element.elementReference.Status == ResourceStatus.Void)
            {
                yield return null;
            }

            if (element.elementReference.Status == ResourceStatus.Error)
            {
                yield break;
            }

            RegisterConstructionElement(element);

            yield return element.Appear().AsProxy();

            // Materials are refreshed after the piece appears, so the highlight covers the new
            // geometry.
            HighlightService.RefreshMaterials(placingBuilding);
        }

        /// <summary>
        /// Creates one construction worker per spawn point of the piece. It tags workers on
        /// speedup-capable points, marks the piece as occupied, spawns them, and waits until all of
        /// them have been spawned together through GroupRunner. A null piece or one with no spawn
        /// points does nothing.
        /// </summary>
        public IEnumerator SpawnWorker(ConstructionElement element)
        {
            if (element == null)
                yield break;

            var spawnPoints = element.spawnPoints;

            if (spawnPoints.IsNullOrEmpty())
                yield break;

            var workerlessPositions = new List<Vector3>();
            var workerSpawnRoutines = new List<IEnumerator>();

            foreach (var point in spawnPoints)
            {
                // Copied so each lambda captures its own spawn point rather than the shared loop
                // variable.
                var localPoint = point;
                var humanoid = AITools.CreateConstructionWorker(placingBuilding)
                    .ThenPerformAction(worker =>
                    {
                        if (localPoint.canReceiveSpeedup)
                            worker.AddTag(GameTags.WORKER_CAN_CATCH);

                        element.occupiedByWorkers = true;

                        worker.OccupiedBuilding = placingBuilding;
                    }).Then(worker => AITools.SpawnConstructionWorker(worker, element, localPoint, placingBuilding).AsPromise().Transform(worker));

                humanoid.Tap(worker => workerlessPositions.Add(worker.transform.position + Vector3.up * 5f));

                workerSpawnRoutines.Add(humanoid);
            }

            yield return workerSpawnRoutines.GroupRunner();

            AITools.WorkerInteractionWaypoint(placingBuilding.PlayerBuildingEntity)
                .ThenPerformAction(wp => workerlessPositions.Add(wp.position));
        }

        /// <summary>
        /// No previous piece counts as type None, index 1, so the logic starts with the first type
        /// after None. It returns null when no valid next setup exists. The element's resource may
        /// still be loading, and AddConstructionElement waits for it.
        /// </summary>
        protected ConstructionElement GetNextByPrevious(ConstructionElement previous)
        {
            var logic = ConstructionSiteAssemblyLogic.Mono;


            ConstructionElementSetup previousSetup;
            if (previous == null)
            {
                previousSetup = new ConstructionElementSetup { type = ConstructionElementType.None, index = 1 };
            }
            else
            {
                previousSetup = previous.constructionElementSetup;
            }

            var nextVariant = logic.GetNextByPrevious(previousSetup, placingBuilding.BuildingEntity);

            if (nextVariant.empty)
                return null;

            var constructionPart = ConstructionSiteResourceTools.Mono.GetResourceName(placingBuilding.BuildingEntity, nextVariant);

            var constructionResource = GameResources.RequireByPath(constructionPart);

            return new ConstructionElement(nextVariant, constructionResource);
        }

        /// <summary>
        /// Does not sort by itself. It relies on the list being in bottom-to-top order, which holds
        /// because each new piece is appended after a sort and placed above the rest.
        /// </summary>
        protected ConstructionElement GetNext()
        {
            var currentPart = ConstructionElements.GetLastOrDefault();

            var next = GetNextByPrevious(currentPart);

            if (next == null) return null;

            return next;
        }

        /// <summary>
        /// Unregistration and unloading wait until the disappear animation has finished.
        /// </summary>
        protected IEnumerator RemoveElement(ConstructionElement element)
        {
            if (element == null)
                yield break;

            yield return element.Disappear().AsProxy();

            UnregisterConstructionElement(element);
        }

        /// <summary>
        /// Layout modules take priority. Otherwise defaults are built from MinFloors: Storey with
        /// MinFloors 3 gives Ground, Base, Floor, Floor and Roof, and MinFloors 0 gives only Ground
        /// and Roof. Parts with MinFloors 2 gives Ground, Module 1 and Module 2, with no roof.
        /// </summary>
        protected List<BuildingModule> NeededModules(PlayerBuilding playerBuilding)
        {
            var buildingEntity = playerBuilding.GetBuilding();
            var modules = new List<BuildingModule>();

            var layoutModules = playerBuilding.Layout.Modules;
            if (!layoutModules.IsNullOrEmpty())
            {
                return layoutModules.Select(x => x.Module).ToList();
            }

            var minFloors = buildingEntity.GetSettings().MinFloors;

            switch (buildingEntity.buildingConstructionType)
            {
                case ComplexConstructionType.Storey:

                    var buildingModules = buildingEntity.buildingModules;

                    modules.Add(buildingModules.GetRandom(x => x.type == BuildingModuleType.Ground));

                    if (minFloors >= 1)
                        modules.Add(buildingModules.GetRandom(x => x.type == BuildingModuleType.Base));

                    for (var i = 1; i < minFloors; i++)
                    {
                        modules.Add(buildingModules.GetRandom(x => x.type == BuildingModuleType.Floor));
                    }
                    modules.Add(buildingModules.GetRandom(x => x.type == BuildingModuleType.Roof));

                    break;
                case ComplexConstructionType.Parts:

                    modules.Add(buildingEntity.buildingModules.FirstOrDefault(item => item.type == BuildingModuleType.Ground));

                    for (var i = 0; i < minFloors; i++)
                    {
                        modules.Add(buildingEntity.buildingModules.FirstOrDefault(item => item.type == BuildingModuleType.Module && item.index == i + 1));
                    }

                    break;
            }

            return modules;
        }

        /// <summary>
        /// The list is kept free of duplicates. The piece is parented under constructionRoot at the
        /// current top, and then the top rises by its offsetHeight.
        /// </summary>
        protected void RegisterConstructionElement(ConstructionElement element)
        {
            SortConstructionElements();

            if (ConstructionElements.Contains(element) == false)
            {
                ConstructionElements.Add(element);
            }

            element.gameObject.ChildTo(constructionRoot, Vector3.zero + Vector3.up * currentHeight, Vector3.zero);

            currentHeight += element.offsetHeight;
        }

        /// <summary>
        /// Height is subtracted only for a piece still in the list, but the piece is unloaded in
        /// every case.
        /// </summary>
        protected void UnregisterConstructionElement(ConstructionElement element)
        {
            SortConstructionElements();

            if (ConstructionElements.Contains(element))
            {
                ConstructionElements.Remove(element);
                currentHeight -= element.offsetHeight;
            }

            element.Unload();
        }

        /// <summary>
        /// Orders Ground pieces first and the rest by world height, treating heights within 0.01 of
        /// each other as equal.
        /// </summary>
        protected void SortConstructionElements()
        {
            ConstructionElements.Sort(
                (element1, element2) =>
                {
                    if (element1.constructionElementSetup.type ==
                        ConstructionElementType.Ground)
                        return -1;

                    if (element2.constructionElementSetup.type ==
                        ConstructionElementType.Ground)
                        return 1;

                    if (
                        Math.Abs(element1.gameObject.transform.position.y -
                                 element2.gameObject.transform.position.y) < 0.01f)
                        return 0;
                    if (element1.gameObject.transform.position.y >
                        element2.gameObject.transform.position.y)
                        return 1;
                    return -1;
                });
        }

        /// <summary>
        /// Starts a SpawnWorker promise for every piece without waiting for any of them, so the
        /// routine itself ends at once.
        /// </summary>
        public IEnumerator NewSpawnWorkers()
        {
            foreach (var element in ConstructionElements)
            {
                SpawnWorker(element).AsPromise();
            }
            yield break;
        }

        /// <summary>
        /// For each piece, switches on the marker child if one exists and plays contract_ready on
        /// the first Animator found in it.
        /// </summary>
        public void OnLastFloorFinished()
        {
            for (int i = 0; i < ConstructionElements.Count; i++)
            {
                var element = ConstructionElements[i];

                var markerTransform = element.gameObject.transform.FindByMatch(x => x.name == CONTRACT_READY, true);
                if (markerTransform != null)
                {
                    markerTransform.gameObject.SetActive(true);
                }

                var animator = element.gameObject.GetComponentInChildren<Animator>();

                if (animator != null)
                {
                    var player = MecanimAnimationPlayer.Get(animator.gameObject);


                    player.Play(new MecanimPlaybackParams
                    {
                        actionType = "contract_ready"
                    }).AsPromise();
                        
                }
            }
        }
    }
}
