/*
 * Builds a building out of runtime modules and keeps them in step with the saved layout modules of
 * the player building, matching the two by IndexID. Load, AssembleRandom and Change each fetch the
 * base building entity through BuildingModuleParser, then run the subclass's DoLoad,
 * DoAssembleRandom or DoChange and store the request once that promise settles. The decor methods
 * place Decor objects on module points, treating all points that share a group number as one slot,
 * and WriteDecorToData mirrors each placement into a DecorSave. Contract decors and extra decors
 * live in their own per-module lists, and alpha and camera-collision components are set up per
 * module when AlphaComponent.ConstructionAlpha is on.
 */
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using Brineria.Game.Config;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using BRARIMEX.Extensions;
using UnityEngine;

namespace Brineria.Game
{
    #region ComplexBuilding
    /// <summary>
    /// the class incapsulates the logic of the construction of the building from modules.
    /// </summary>
    public abstract class ComplexBuilding
    {
        public int level;
        public GameObject rootGameObject;
        /// <summary>
        /// Set only in the constructor. DecorsChanged, AssignDecorToSlot and GetBaseConstructionID
        /// read it directly, while Wrapper falls back to lastRequest when it is null.
        /// </summary>
        protected PlacingWrapper placingWrapper;
               
        /// <summary>
        /// After SortModules, each module's IndexID equals its position in this list. Loaded
        /// modules keep the IndexID they arrived with until a sort renumbers them.
        /// </summary>
        public List<RuntimeBuildingModule> modules = new List<RuntimeBuildingModule>();

        /// <summary>
        /// Static, so it is shared by every building. FillContractDecors uses it to force a tweened
        /// state switch even when its final-state rule would turn tweening off.
        /// </summary>
        public static bool ForceDecorTween = false;
        public static List<int> filledBuildings = new List<int>();
        /// <summary>
        /// Assigned when a Load, AssembleRandom or Change promise settles, whether it succeeded or
        /// failed, because it is set inside Always. Wrapper uses this request's wrapper when
        /// placingWrapper is null.
        /// </summary>
        public BuildingRequest lastRequest;

        /// <summary>
        /// Backing value for DecorsChanged, which also copies the flag into the saved layout.
        /// </summary>
        private bool _decorsChanged;

        protected ComplexBuilding(PlacingWrapper placingWrapper)
        {
            this.placingWrapper = placingWrapper;
            // The root object is read once here and does not follow later changes to the wrapper's
            // model object.
            rootGameObject = placingWrapper.BuildingModelGameObject;
        }

        public abstract ComplexConstructionType ComplexType { get; }

        [ViewField]
        public IEnumerable<Collider> Colliders
        {
            // Yields colliders lazily, module by module in list order, then in each module's
            // collider order. A null module list yields nothing.
            get
            {
                if (modules == null)
                    yield break;

                for (int i = 0; i < modules.Count; i++)
                {
                    for (int j = 0; j < modules[i].colliders.Count; j++)
                        yield return modules[i].colliders[j];
                }
            }
        }
        [ViewField]
        public IEnumerable<RuntimeDecor> RuntimeDecors
        {
            // Walks the same decors lists as Decors but skips entries whose RuntimeDecor is null.
            get
            {
                if (modules == null)
                    yield break;

                for (int i = 0; i < modules.Count; i++)
                {
                    RuntimeBuildingModule module = modules[i];
                    List<Decor> decors = module.decors;
                    for (int j = 0; j < decors.Count; j++)
                    {
                        Decor decor = decors[j];
                        RuntimeDecor runtimeDecor = decor.RuntimeDecor;
                        if (runtimeDecor == null) continue;

                        yield return runtimeDecor;
                    }
                }
            }
        }
        [ViewField]
        public IEnumerable<Decor> Decors
        {
            // Covers only each module's decors list. Contract decors and extra decors are kept in
            // separate lists and are not included.
            get
            {
                if (modules == null)
                    yield break;

                for (int i = 0; i < modules.Count; i++)
                {
                    RuntimeBuildingModule module = modules[i];
                    for (int j = 0; j < module.decors.Count; j++)
                        yield return module.decors[j];
                }
            }
        }
        public IEnumerable<ISpawnPoint> SpawnPoints
        {
            // Modules whose spawnPoints list is null or empty add nothing, so the sequence can be
            // empty even when modules exist.
            get
            {
                if (modules == null)
                    yield break;

                for (int i = 0; i < modules.Count; i++)
                {
                    RuntimeBuildingModule module = modules[i];

                    if (module.spawnPoints.IsNullOrEmpty()) continue;

                    for (int j = 0; j < module.spawnPoints.Count; j++)
                        yield return module.spawnPoints[j];
                }
            }
        }
        /// <summary>
        /// Same traversal as SpawnPoints but appends to the caller's list without an iterator. The
        /// buffer is not cleared first, so earlier contents stay in it.
        /// </summary>
        public void FillSpawnPoints(IList<ISpawnPoint> buffer)
        {
            if (modules == null) return;

            for (int i = 0; i < modules.Count; i++)
            {
                var module = modules[i];

                if (module.spawnPoints.IsNullOrEmpty()) continue;

                for (int j = 0; j < module.spawnPoints.Count; j++)
                    buffer.Add(module.spawnPoints[j]);
            }
        }

        public PlacingWrapper Wrapper
        {
            get
            {
                if (placingWrapper != null) return placingWrapper;
                return lastRequest?.Wrapper;
            }
        }
        /// <summary>
        /// Evaluates to null when any link in the wrapper, placing building or entity chain is
        /// missing.
        /// </summary>
        public PlayerBuilding Construction { get { return Wrapper?.placingBuilding?.PlayerBuildingEntity; } }

        public bool DecorsChanged
        {
            get { return _decorsChanged; }
            // The mirror write goes through placingWrapper rather than Wrapper, so the constructor
            // wrapper and its building entity must be non-null whenever this is set.
            set
            {
                _decorsChanged = value;
                placingWrapper.placingBuilding.PlayerBuildingEntity.Layout.decorsChanged = value;
            }
        }

        /// <summary>
        /// Rejects at once when no base construction ID is available. Otherwise it waits for the
        /// parser to supply the building entity and then runs DoLoad. Because the follow-up sits in
        /// Always, the returned promise resolves even if DoLoad fails, and only then does every
        /// loaded module get its camera detector and alpha components. The entity passed to the
        /// callback is not used.
        /// </summary>
        public IPromise Load(BuildingRequest request)
        {
            int constructionID = GetBaseConstructionID();
            if (constructionID < 0)
                return Defer.Reject();

            Deferred deferred = new Deferred();
            BuildingModuleParser.GetByID(constructionID, (entity) =>
            {
                DoLoad(request)
                    .Always(() =>
                    {
                        lastRequest = request;

                        for (int i = 0, count = modules.Count; i < count; i++)
                        {
                            ModuleInitCameraDetector(modules[i]);
                            ModuleInitAlphaComponent(modules[i]);
                        }

                        deferred.TryResolve();
                    });
            });

            deferred.Fail(Debug.LogError);
            return deferred;
        }
        /// <summary>
        /// Follows the same steps as Load but does no per-module alpha or camera setup.
        /// DoAssembleRandom is expected to add its modules through AddModule, which does that setup
        /// itself.
        /// </summary>
        public IPromise AssembleRandom(BuildingRequest request)
        {
            int constructionID = GetBaseConstructionID();
            if (constructionID < 0)
                return Defer.Reject();

            Deferred deferred = new Deferred();
            BuildingModuleParser.GetByID(constructionID, (entity) =>
            {
                DoAssembleRandom(request)
                    .Always(() =>
                    {
                        lastRequest = request;
                        deferred.TryResolve();
                    });
            });

            deferred.Fail(Debug.LogError);
            return deferred;
        }
        /// <summary>
        /// Same shape as AssembleRandom, running DoChange. The request is stored once the change
        /// settles.
        /// </summary>
        public IPromise Change(BuildingRequest request)
        {
            int constructionID = GetBaseConstructionID();
            if (constructionID < 0)
                return Defer.Reject();

            Deferred deferred = new Deferred();
            BuildingModuleParser.GetByID(constructionID, (entity) =>
            {
                DoChange(request)
                    .Always(() =>
                    {
                        lastRequest = request;
                        deferred.Resolve();
                    });
            });

            deferred.Fail(Debug.LogError);
            return deferred;
        }

        /// <summary>
        /// Resolves once the parser has supplied the entity for this ID. It touches no module or
        /// decor state.
        /// </summary>
        public IPromise WarmBuildingEntity(BuildingEntity entity)
        {
            Deferred deferred = new Deferred();
            BuildingModuleParser.GetByID(entity.ID, (buildingEntity) =>
            {
                deferred.Resolve();
            });
            return deferred;
        }

        /// <summary>
        /// Creates a decor on the point's holder object. A null from Decor.Create is passed
        /// straight back to the caller. The Contains check keeps a decor from being listed twice.
        /// Nothing is written to save data here, so callers that need persistence call
        /// WriteDecorToData afterwards.
        /// </summary>
        protected Decor AssignDecorToSlot(RuntimeBuildingModule module, ModulePointEntity point)
        {
            GameObject holder = module.GetOrCreatePointHolder(point);
            Decor decor = Decor.Create(holder, point, placingWrapper.placingBuilding);

            if (decor == null) return null;

            if (!module.decors.Contains(decor))
                module.decors.Add(decor);
            
            return decor;
        }
        /// <summary>
        /// Decors whose entity is persistent are kept. Tweening is passed through to each release.
        /// </summary>
        public void ClearAllDecor(bool tween = false)
        {
            for (int i = 0; i < modules.Count; i++)
            {
                RuntimeBuildingModule module = modules[i];
                ClearAllDecorFromModule(module, tween);
            }
        }
        public void ClearAllDecorFromModule(RuntimeBuildingModule module, bool tween = false)
        {
            // Walks backwards because ClearDecorSlot removes entries from this same list.
            for (int i = module.decors.Count - 1; i >= 0; i--)
            {
                Decor decor = module.decors[i];
                if (!decor.DecorEntity.persistent)
                    ClearDecorSlot(module, decor, tween);
            }
        }
        /// <summary>
        /// Looks up the saved layout module with the same IndexID, drops the decor's save from it
        /// and removes the decor from the runtime list. The decor is then released even if no
        /// layout module matched. In that case it stays in module.decors. A null decor gives a
        /// rejected promise.
        /// </summary>
        public IPromise ClearDecorSlot(RuntimeBuildingModule module, Decor decor, bool tween = false)
        {
            if (decor == null) return Defer.Reject();

            // This local list holds the saved layout modules and hides the runtime modules field
            // inside this method.
            List<PlayerBuildingModule> modules = Wrapper.placingBuilding.PlayerBuildingEntity.Layout.Modules;
            for (int i = 0; i < modules.Count; i++)
            {
                PlayerBuildingModule dBuildingModule = modules[i];
                if (dBuildingModule.IndexID != module.IndexID)
                    continue;

                PlayerBuildingDecorLayout dBuildingDecorLayout = dBuildingModule.PlayerBuildingDecorLayout;

                DecorSave save = decor.save;
                if (save != null)
                    dBuildingDecorLayout.RemoveDecorSave(save);

                module.decors.Remove(decor);
                break;
            }

            return decor.Release(tween);
        }

        /// <summary>
        /// Persistent slots are filled first and written to data as fresh saves, then the saved
        /// decors are loaded. The work is synchronous, and the promise is already resolved when
        /// returned.
        /// </summary>
        public IPromise LoadAllDecor()
        {
            FillPersistentDecorSlots();
            LoadDecors();

            return Defer.Resolve();
        }
        /// <summary>
        /// Rebinds saves that still carry a non-positive point ID to the module point found by the
        /// save's name. Saves whose name matches no point, and saves for modules with no runtime
        /// counterpart, are left as they are.
        /// </summary>
        private void ValidateDecorSave()
        {
            PlayerBuilding construction = Construction;

            for (int i = 0; i < construction.Layout.Modules.Count; i++)
            {
                PlayerBuildingModule module = construction.Layout.Modules[i];
                RuntimeBuildingModule runtimeBuildingModule = GetModuleByIndex(module.IndexID);
                if (runtimeBuildingModule == null) continue;

                List<DecorSave> saves = module.PlayerBuildingDecorLayout.DecorSaves;
                for (int j = 0; j < saves.Count; j++)
                {
                    DecorSave save = saves[j];

                    // обновление от временных идентификаторов
                    if (save.PointId <= 0)
                    {
                        string pointName = save.name;
                        ModulePointEntity point = runtimeBuildingModule.module.entity.GetPoint(pointName);
                        if (point != null)
                        {
                            save.PointEntity = point; 
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For each saved layout module that has a runtime module with the same IndexID, places a
        /// decor on every saved point that is a decor point and loads its state from the save. No
        /// new DecorSave is written, because the save already exists.
        /// </summary>
        protected void LoadDecors()
        {
            PlayerBuilding building = Construction;

            // load decors from module data
            List<PlayerBuildingModule> modules = building.Layout.Modules;
            var modulesCount = modules.Count;
            for (int i = 0; i < modulesCount; i++)
            {
                PlayerBuildingModule module = modules[i];
                RuntimeBuildingModule runtimeBuildingModule = GetModuleByIndex(module.IndexID);
                if (runtimeBuildingModule == null) continue;

                List<DecorSave> saves = module.PlayerBuildingDecorLayout.DecorSaves;
                var savesCount = saves.Count;
                for (int j = 0; j < savesCount; j++)
                {
                    DecorSave save = saves[j];
                    var point = save.PointEntity;
                    if (point == null) continue;

                    if (!point.IsDecor) continue;

                    Decor decor = AssignDecorToSlot(runtimeBuildingModule, point);
                    if (decor == null) continue;

                    decor.Load(save);
                }
            }
        }

        /// <summary>
        /// Only groups that already hold a decor are cleared and then refilled on a randomly chosen
        /// point, so the number of filled slots stays the same and empty slots stay empty. Groups
        /// holding persistent decor are left out by FillDecorHolders.
        /// </summary>
        public void RandomizeExistingDecors(bool tween = false)
        {
            DynamicArray<RuntimeDecorGroup> groups = DynamicArray<RuntimeDecorGroup>.Lazy.Get();
            FillDecorHolders(groups);

            for (int i = 0; i < groups.Count; i++)
            {
                RuntimeDecorGroup group = groups[i];
                if (!HasAny(group)) continue;

                Clear(group, tween)
                    .ThenPerformAction(() =>
                    {
                        AddRandom(group, tween);
                    });
            }
        }
        /// <summary>
        /// Handles only ungrouped points (group 0 or below) whose decor entity is persistent.
        /// Grouped persistent points are left to the group-based fills.
        /// </summary>
        public void FillPersistentDecorSlots(bool tween = false)
        {
            for (int i = 0; i < modules.Count; i++)
            {
                RuntimeBuildingModule module = modules[i];

                for (int j = 0; j < module.module.entity.Points.Count; j++)
                {
                    ModulePointEntity point = module.module.entity.Points[j];
                    if (!point.IsDecor) continue;
                    if (point.group > 0) continue;
                    if (point.DecorEntity == null) continue;
                    if (!point.DecorEntity.persistent) continue;

                    Decor decor = AssignDecorToSlot(module, point);
                    if (decor == null) continue;

                    WriteDecorToData(module, decor);
                    decor.InitializeView(tween);
                }
            }
        }
        /// <summary>
        /// Builds groups straight from AddGroups, so unlike FillDecorHolders this includes groups
        /// with persistent points. Each group is cleared and then given one random decor, and the
        /// pooled groups are returned only after every clear-and-fill promise completes.
        /// </summary>
        public void FillAllDecorSlots(bool tween = false)
        {
            DynamicArray<RuntimeDecorGroup> groups = DynamicArray<RuntimeDecorGroup>.Lazy.Get();
            for (int i = 0; i < modules.Count; i++)
            {
                RuntimeBuildingModule module = modules[i];
                AddGroups(module, groups);
            }

            List<IPromise> promises = new List<IPromise>();
            for (int i = 0; i < groups.Count; i++)
            {
                RuntimeDecorGroup group = groups[i];
                promises.Add(Clear(group, tween)
                    .ThenPerformAction(() => AddRandom(group, tween)));
            }
            promises.WhenAll().ThenPerformAction(() => RuntimeDecorGroup.Lazy.ReturnAllNotNull(ref groups));
        }
        /// <summary>
        /// The target slot count is the clamped percentage of the non-persistent groups, rounded.
        /// For example, 10 groups at 37 percent gives 3.7, which rounds to 4. With currentStays
        /// false, every group is cleared and the target is filled afterwards. With currentStays
        /// true, only the difference from the current fill is added or removed.
        /// </summary>
        public IPromise FillDecorsSlotsRandomly(float percents, bool currentStays, bool tween = false)
        {
            List<IPromise> promises = new List<IPromise>();

            percents = Mathf.Clamp(percents, 0, 100);

            DynamicArray<RuntimeDecorGroup> groups = DynamicArray<RuntimeDecorGroup>.Lazy.Get();
            FillDecorHolders(groups);

            int filledBeforeRandomize = CountFilled(groups);
            int wantDecors = Mathf.RoundToInt((percents / 100f) * groups.Count);

            // Every slot is emptied here. Refilling waits until all clears finish, in the final
            // action below.
            if (!currentStays)
            {
                for (int i = 0; i < groups.Count; i++)
                    promises.Add(Clear(groups[i], tween));
            }
            else
            {
                // Already at the target, so nothing changes.
                if (wantDecors == filledBeforeRandomize)
                    return Defer.Resolve();
                
                // More decors are needed, so filled groups are dropped and only empty ones are
                // left to choose from. For example, if 4 are wanted and 1 is filled, the first 3
                // empty groups get a decor.
                if (wantDecors > filledBeforeRandomize)
                {
                    for (int i = groups.Count - 1; i >= 0; i--)
                    {
                        RuntimeDecorGroup holders = groups[i];
                        if (HasAny(holders))
                        {
                            RuntimeDecorGroup.Lazy.Return(holders);
                            groups[i] = null;
                        }
                    }
                }
                else
                {
                    // Fewer decors are needed, so empty groups are dropped and only filled ones
                    // are left to clear.
                    for (int i = groups.Count - 1; i >= 0; i--)
                    {
                        RuntimeDecorGroup holders = groups[i];
                        if (!HasAny(holders))
                        {
                            RuntimeDecorGroup.Lazy.Return(holders);
                            groups[i] = null;
                        }
                    }
                }
                // Compacts the array so the indices below count only the kept groups. In the
                // reduce case it then holds exactly filledBeforeRandomize groups.
                groups.RemoveNulls();

                for (int i = 0, count = Mathf.Abs(wantDecors - filledBeforeRandomize); i < count; i++)
                {
                    if (wantDecors > filledBeforeRandomize)
                    {
                        RuntimeDecorGroup decorGroup = groups[i];
                        AddRandom(decorGroup, tween);
                    }
                    else
                    {
                        // Clears from the end of the kept filled groups. For example, with 5
                        // filled and 2 wanted, indices 4, 3 and 2 are cleared.
                        RuntimeDecorGroup decorGroup = groups[filledBeforeRandomize - i - 1];
                        Clear(decorGroup, tween);
                    }
                }
            }

            // Runs once the clear promises collected above complete. In the refill case it fills
            // the first wantDecors groups in holder order, then returns the pooled groups.
            return promises.WhenAll().ThenPerformAction(() =>
            {
                if (!currentStays)
                {
                    for (int i = wantDecors; i > 0; i--)
                        AddRandom(groups[i-1], tween);
                }
                RuntimeDecorGroup.Lazy.ReturnAllNotNull(ref groups);
            });
        }

        /// <summary>
        /// By default, any group that contains a point with a persistent decor entity is skipped,
        /// so persistent slots never count as fillable. The groups added to the buffer belong to
        /// the caller, who must return them to the pool. Only the temporary array is returned here.
        /// </summary>
        protected void FillDecorHolders(DynamicArray<RuntimeDecorGroup> buffer, bool includePersistant = false)
        {
            if (includePersistant)
            {
                for (int i = 0; i < modules.Count; i++)
                {
                    RuntimeBuildingModule runtimeBuildingModule = modules[i];
                    AddGroups(runtimeBuildingModule, buffer);
                }
            }
            else
            {
                var temp = DynamicArray<RuntimeDecorGroup>.Lazy.Get();
                for (int i = 0; i < modules.Count; i++)
                {
                    RuntimeBuildingModule runtimeBuildingModule = modules[i];
                    AddGroups(runtimeBuildingModule, temp);
                }

                for (int i = 0; i < temp.Count; i++)
                {
                    var group = temp[i];
                    if (HasPersistant(group)) continue;

                    buffer.Add(group);
                }

                DynamicArray<RuntimeDecorGroup>.Lazy.Return(temp);
            }
        }
        protected IPromise Clear(RuntimeDecorGroup holders, bool tween)
        {
            // Iterates the module's decor list backwards because ClearDecorSlot removes from it. A
            // decor is cleared when its point belongs to this group.
            List<Decor> decors = holders.module.decors;

            List<IPromise> promises = new List<IPromise>();
            for (int i = decors.Count - 1; i >= 0; i--)
            {
                Decor decor = decors[i];
                if (holders.points.Contains(decor.PointEntity))
                    promises.Add(ClearDecorSlot(holders.module, decor, tween));
            }

            return promises.WhenAll();
        }
        /// <summary>
        /// Fills exactly one randomly chosen point of the group. Callers clear the group first, so
        /// a group ends up with a single decor. A null or empty group is ignored.
        /// </summary>
        protected void AddRandom(RuntimeDecorGroup decorGroup, bool tween)
        {
            if (decorGroup == null || decorGroup.points.Count == 0) return;

            // chose random decor point
            ModulePointEntity point = decorGroup.points.GetRandom();

            // add decor
            Decor decor = AssignDecorToSlot(decorGroup.module, point);
            if (decor == null) return;

            WriteDecorToData(decorGroup.module, decor);
            decor.InitializeView(tween);
        }

        /// <summary>
        /// Points with a group number above 0 are merged into one group per number, and each
        /// ungrouped decor point becomes its own single-point group. For example, decor points with
        /// groups 0, 2, 2, 0 and 1 give group 1, group 2 with two points, and then two single-point
        /// groups, added in that order.
        /// </summary>
        protected void AddGroups(RuntimeBuildingModule module, DynamicArray<RuntimeDecorGroup> buffer)
        {
            DynamicArray<RuntimeDecorGroup> decorGroups = null;

            // The group array is sized to the highest group number plus one, so it can be indexed
            // by the number directly. It stays null when no decor point has a positive group.
            int maxGroupIndex = module.module.entity.Points.Where((it) => it.IsDecor).GetMax((x) => x.group);
            if (maxGroupIndex > 0)
            {
                decorGroups = DynamicArray<RuntimeDecorGroup>.Lazy.Get();
                while (decorGroups.size < maxGroupIndex + 1)
                    decorGroups.Add(null);
            }

            DynamicArray<ModulePointEntity> points = DynamicArray<ModulePointEntity>.Lazy.Get();

            List<ModulePointEntity> modulePointEntities = module.module.entity.Points;
            for (int j = 0; j < modulePointEntities.Count; j++)
            {
                var point = modulePointEntities[j];
                if (!point.IsDecor) continue;

                int groupIndex = point.group;
                if (groupIndex > 0)
                {
                    // Safe to index here because a positive groupIndex implies maxGroupIndex was
                    // positive and decorGroups was allocated.
                    RuntimeDecorGroup group = decorGroups[groupIndex];

                    if (group == null)
                    {
                        group = RuntimeDecorGroup.Lazy.Get();
                        group.module = module;
                        decorGroups[groupIndex] = group;
                    }

                    group.points.Add(point);
                }
                else points.Add(point);
            }

            if (decorGroups != null && decorGroups.Count > 0)
            {
                for (int i = 0; i < decorGroups.Count; i++)
                {
                    var group = decorGroups[i];
                    if (group != null) buffer.Add(group);
                }
            }

            if (points.Count > 0)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    RuntimeDecorGroup group = RuntimeDecorGroup.Lazy.Get();
                    group.module = module;
                    group.points.Add(points[i]);
                    buffer.Add(group);
                }
            }

            // Only the temporary arrays go back to the pool. The groups created above are now held
            // by the buffer.
            DynamicArray<ModulePointEntity>.Lazy.Return(points);
            if (decorGroups != null) DynamicArray<RuntimeDecorGroup>.Lazy.Return(decorGroups);
        }

        /// <summary>
        /// A group counts as filled when the module reports a decor on any of its points. A null
        /// group counts as empty.
        /// </summary>
        protected bool HasAny(RuntimeDecorGroup points)
        {
            if (points == null) return false;

            RuntimeBuildingModule module = points.module;
            for (int i = 0; i < points.points.size; i++)
            {
                ModulePointEntity pointEntity = points.points[i];
                if (module.GetDecor(pointEntity) != null)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// True when any point of the group has a decor entity marked persistent. Points without a
        /// decor entity are skipped.
        /// </summary>
        protected bool HasPersistant(RuntimeDecorGroup group)
        {
            if (group == null) return false;

            for (int j = 0; j < group.points.size; j++)
            {
                ModulePointEntity point = group.points[j];
                var entity = point.DecorEntity;

                if (entity == null) continue;

                if (entity.persistent) return true;
            }
            return false;
        }
        protected int CountFilled(DynamicArray<RuntimeDecorGroup> groups)
        {
            int result = 0;
            for (int i = 0; i < groups.Count; i++)
                if (HasAny(groups[i])) ++result;
            return result;
        }

        /// <summary>
        /// Counts slots as groups, not points, and leaves out persistent groups. A group of three
        /// grouped points therefore counts as one slot.
        /// </summary>
        public int GetDecorSlotCount()
        {
            DynamicArray<RuntimeDecorGroup> groups = DynamicArray<RuntimeDecorGroup>.Lazy.Get();
            FillDecorHolders(groups);
            var res = groups.Count;
            DynamicArray<RuntimeDecorGroup>.Lazy.Return(groups);
            return res;
        }

        /// <summary>
        /// Uses the same grouping as GetDecorSlotCount and counts the groups that currently hold a
        /// decor.
        /// </summary>
        public int GetDecorSlotCountOccupied()
        {
            DynamicArray<RuntimeDecorGroup> groups = DynamicArray<RuntimeDecorGroup>.Lazy.Get();
            FillDecorHolders(groups);

            int res = 0;
            for (var i = 0; i < groups.Count; i++)
            {
                RuntimeDecorGroup group = groups[i];
                if (!HasAny(group)) continue;
                res++;
            }
            DynamicArray<RuntimeDecorGroup>.Lazy.Return(groups);
            return res;

        }

        /// <summary>
        /// For every saved layout module with the module's IndexID, creates a new DecorSave for the
        /// decor's point and links it to the decor, so ClearDecorSlot can later remove it. force is
        /// passed on to AddDecorSave. A missing point is logged but still saved. DecorsChanged is
        /// set even when no layout module matched.
        /// </summary>
        public void WriteDecorToData(RuntimeBuildingModule module, Decor decor, bool force = true)
        {
            if (decor == null)
            {
                Debug.Log("Decor on holder is null");
                return;
            }

            var building = Wrapper.placingBuilding.PlayerBuildingEntity;
            for (int i = 0; i < building.Layout.Modules.Count; i++)
            {
                PlayerBuildingModule buildingModule = building.Layout.Modules[i];
                if (buildingModule.IndexID != module.IndexID) continue;

                if (decor.PointEntity == null)
                    Debug.LogError("can't save empty decor");

                DecorSave decorSave = new DecorSave
                {
                    Layout = buildingModule.PlayerBuildingDecorLayout,
                    PointEntity = decor.PointEntity,
                };

                decor.save = decorSave;
                buildingModule.PlayerBuildingDecorLayout.AddDecorSave(decorSave, force);
            }

            DecorsChanged = true;
        }

        /// <summary>
        /// For each module, points tied to this contract decor ID get a decor whose state follows
        /// progress. If a module has none, each unclaimed contract point (refId 0) is cloned and
        /// bound to this ID. The clones are appended to the module's point list after the loop, so
        /// that list is not changed while it is being iterated.
        /// </summary>
        public void FillContractDecors(float progress, int decorId)
        {
            DynamicArray<ModulePointEntity> newPoints = DynamicArray<ModulePointEntity>.Lazy.Get();
            for (int i = 0; i < modules.Count; i++)
            {
                RuntimeBuildingModule module = modules[i];
                BuildingModuleEntity mEntity = module.module.entity;

                if (mEntity == null) continue;

                List<ModulePointEntity> mEntityPoints = mEntity.Points;
                // Computed before any cloning, so a module that already has a point for this ID
                // never clones the unclaimed ones.
                var hasExistingDecorContract = ListUtils.Any(mEntityPoints, (it) => it.IsContractDecor && it.refId == decorId);
                newPoints.Clear();

                for (var j = 0; j < mEntityPoints.Count; j++)
                {
                    ModulePointEntity point = mEntityPoints[j];
                    if (!point.IsContractDecor) continue;

                    if (point.refId != decorId)
                    {
                        if (hasExistingDecorContract) continue;
                        if (point.refId != 0) continue;

                        point = point.Clone();
                        point.name = "fakePoint:" + decorId;
                        point.refId = decorId;
                        point.DecorEntity = GameData.Decors.GetByID(decorId);
                        // The clone is dropped when the decor ID is not found in the decor data.
                        if (point.DecorEntity == null) continue;

                        newPoints.Add(point);
                    }

                    // Original points bound to other IDs stop here, while clones, now carrying
                    // decorId, go on to get a decor.
                    if (point.refId != decorId) continue;

                    Decor decor = module.GetContractDecor(point);
                    bool isNew = false;
                    if (decor == null)
                    {
                        GameObject holder = module.GetOrCreatePointHolder(point);
                        if (holder == null) continue;

                        decor = Decor.Create(holder, point, placingWrapper.placingBuilding);
                        if (decor != null)
                            module.contractDecors.Add(decor);
                        // Marked new even when creation failed. The null check below then skips
                        // the point, and a successful new decor always gets its first state
                        // switch.
                        isNew = true;
                    }

                    if (decor == null) continue;

                    DecorStateEntity decorState = decor.DecorEntity.GetStateByProgress(progress);
                    // The state is switched only for a new decor or when the progress maps to a
                    // different state index.
                    if (isNew || decorState.index != decor.CurrentStateIndex)
                    {
                        var isFinalState = decorState.index == decor.DecorEntity.states.Count - 1;
                        // Tweening is turned off only for a direct step from the state just before
                        // the last one into the final state. For example, with 4 states, moving
                        // from 2 to 3 does not tween, while moving from 0 to 3 does.
                        var allowTween = !isFinalState || decor.CurrentStateIndex != decorState.index - 1;
                        decor.SwitchState(decorState.index, -1, tween:allowTween||ForceDecorTween);
                    }
                }

                if (newPoints.Count > 0)
                    mEntityPoints.AddRange(newPoints);
            }
            DynamicArray<ModulePointEntity>.Lazy.Return(newPoints);
        }
        public void ClearContractDecors(bool tween = false)
        {
            // Releases every contract decor and empties each list. Cloned contract points stay in
            // the module's point list.
            for (int i = 0; i < modules.Count; i++)
            {
                RuntimeBuildingModule module = modules[i];

                for (int j = 0; j < module.contractDecors.Count; j++)
                {
                    Decor decor = module.contractDecors[j];
                    decor.Release(tween);
                }
                module.contractDecors.Clear();
            }
        }

        /// <summary>
        /// Here percents is a fraction of the module points of type ExtraDecor, not 0 to 100,
        /// because it multiplies the point count directly. For example, 0.3 of 7 points is 2.1,
        /// which rounds to 2. The fill entries carry only the given state and are handed to the
        /// list overload.
        /// </summary>
        public void FillExtraDecors(float percents, int state = 0)
        {
            DynamicArray<Decor> allDecors = DynamicArray<Decor>.Lazy.Get();

            List<KeyValue<ModulePointEntity, RuntimeBuildingModule>> allPoints = new List<KeyValue<ModulePointEntity, RuntimeBuildingModule>>();

            DynamicArray<ModulePointEntity> modulePoints = DynamicArray<ModulePointEntity>.Lazy.Get();
            for (int i = 0; i < modules.Count; i++)
            {
                RuntimeBuildingModule module = modules[i];
                if (module == null) continue;

                allDecors.AddRange(module.extraDecors);

                if (module.module == null) continue;

                BuildingModuleEntity mEntity = module.module.entity;
                modulePoints.Clear();
                mEntity.GetPoints(ModulePointType.ExtraDecor, modulePoints);

                for (int j = 0; j < modulePoints.Count; j++)
                    allPoints.Add(new KeyValue<ModulePointEntity, RuntimeBuildingModule>(modulePoints[j], module));
            }
            DynamicArray<ModulePointEntity>.Lazy.Return(modulePoints);
            DynamicArray<Decor>.Lazy.Return(allDecors);

            int size = allPoints.Count;
            int sizePattern = Mathf.RoundToInt(percents * size);

            // A positive fraction that rounds to zero still fills one point, provided any
            // extra-decor point exists. For example, 0.05 of 7 is 0.35, which rounds to 0 and is
            // raised to 1.
            if (sizePattern == 0 && percents > 0)
                sizePattern = BRARIMEXMath.Min(size, 1);

            DynamicArray<ExtraDecorData> fillData = DynamicArray<ExtraDecorData>.Lazy.Get();
            for (int i = 0; i < sizePattern; i++)
                fillData.Add(new ExtraDecorData { state = state });

            FillExtraDecors(fillData);
        }
        /// <summary>
        /// Collects every module's current extra decors and all ExtraDecor points, resets each
        /// module's list, and sorts the points with ModulePointsLayerSort. Entry i of fillData then
        /// applies to sorted point i. Any old decor that is not reused is released, with tweening,
        /// at the end.
        /// </summary>
        public void FillExtraDecors(DynamicArray<ExtraDecorData> fillData)
        {
            DynamicArray<Decor> allDecors = DynamicArray<Decor>.Lazy.Get();

            List<KeyValue<ModulePointEntity, RuntimeBuildingModule>> allPoints = new List<KeyValue<ModulePointEntity, RuntimeBuildingModule>>();

            DynamicArray<ModulePointEntity> modulePoints = DynamicArray<ModulePointEntity>.Lazy.Get();
            for (int i = 0; i < modules.Count; i++)
            {
                RuntimeBuildingModule module = modules[i];
                if (module == null) continue;

                allDecors.AddRange(module.extraDecors);

                if (module.module == null) continue;

                var mEntity = module.module.entity;
                modulePoints.Clear();
                mEntity.GetPoints(ModulePointType.ExtraDecor, modulePoints);

                for (int j = 0; j < modulePoints.Count; j++)
                    allPoints.Add(new KeyValue<ModulePointEntity, RuntimeBuildingModule>(modulePoints[j], module));

                // Reset after the old decors are collected. Reused and new decors are added back
                // below.
                module.extraDecors = new List<Decor>();
            }
            DynamicArray<ModulePointEntity>.Lazy.Return(modulePoints);

            allPoints.Sort(new ModulePointsLayerSort());

            for (int i = 0; i < fillData.size && i < allPoints.Count; i++)
            {
                var data = allPoints[i];
                RuntimeBuildingModule module = data.value;
                ModulePointEntity pointEntity = data.key;

                // Matches by point reference, so only a decor created for this exact point entity
                // is reused.
                Decor decor = allDecors.FirstOrDefault((it) => it.PointEntity == pointEntity);

                ExtraDecorData fillDataStruct = fillData.array[i];
                // A negative ID leaves the point empty. Its old decor stays in allDecors and is
                // released at the end.
                if (fillDataStruct.decorId < 0)
                    continue;

                if (decor != null)
                {
                    // An ID of 0 accepts whatever decor is already there. A different ID leaves
                    // the old decor in allDecors to be released, and a new one is created on the
                    // same holder.
                    if (fillDataStruct.decorId == 0 || decor.DecorEntity.ID == fillDataStruct.decorId)
                    {
                        allDecors.Remove(decor);

                        if (fillDataStruct.state >= 0 && decor.CurrentStateIndex != fillDataStruct.state)
                            decor.SwitchState(fillDataStruct.state, -1, tween: false);

                        module.extraDecors.Add(decor);
                        continue;
                    }
                }

                // This writes to the module's own point entity, so the chosen decor stays bound to
                // the point for later fills.
                if (fillDataStruct.decorId > 0)
                    pointEntity.DecorEntity = GameData.Decors.GetByID(fillDataStruct.decorId);

                decor = Decor.Create(module.GetOrCreatePointHolder(pointEntity), pointEntity, Wrapper.placingBuilding);
                if (decor != null)
                {
                    decor.InitializeView(true);

                    if (fillDataStruct.state >= 0 && decor.CurrentStateIndex != fillDataStruct.state)
                        decor.SwitchState(fillDataStruct.state, -1, tween: false);

                    module.extraDecors.Add(decor);
                }
            }


            // Whatever was not reused or matched is released here with tweening on.
            for (int i = 0; i < allDecors.Count; i++)
            {
                Decor decor = allDecors[i];
                decor.Release(true);
            }

            DynamicArray<Decor>.Lazy.Return(allDecors);
        }

        public void ClearExtraDecors(bool tween = false)
        {
            // Releases each module's extra decors and empties the lists. Point data is left
            // unchanged.
            for (int i = 0; i < modules.Count; i++)
            {
                RuntimeBuildingModule module = modules[i];

                for (int j = 0; j < module.extraDecors.Count; j++)
                {
                    Decor decor = module.extraDecors[j];
                    decor.Release(tween);
                }
                module.extraDecors.Clear();
            }
        }

        /// <summary>
        /// A duplicate IndexID is only logged, and the module is still added. With a construction
        /// present, the module first gets an IndexID equal to the current number of saved layout
        /// modules. For example, 3 saved modules give it 3. It is then subscribed for release and,
        /// when writeToData is set, mirrored into a new layout module. Without a construction, the
        /// module is not added to the list but still gets its alpha and camera components.
        /// </summary>
        protected void AddModule(RuntimeBuildingModule value, bool writeToData = true)
        {
            if (value == null) return;
            if (value.IndexID >= 0 && modules.TryExists((x) => x.IndexID == value.IndexID))
                Debug.LogException(new System.ArgumentException(string.Format("Module with indexID:{0} already exists!", value.IndexID)));

            var construction = Construction;
            if (construction != null)
            {
                int indexID = construction.Layout.Modules.TryCount();
                value.IndexID = indexID;
                modules.Add(value);
                value.Releasing += OnReleaseModule;

                if (writeToData)
                {
                    PlayerBuildingModule dataModule = new PlayerBuildingModule(value.module) { IndexID = indexID };
                    construction.Layout.AddModule(dataModule);
                }
            }

            // Renumbers runtime and saved modules by position once the new module is included.
            if (writeToData) SortModules();
            
            ModuleInitAlphaComponent(value);
            ModuleInitCameraDetector(value);
        }
        /// <summary>
        /// Keeps the IndexID the module already has, and writes no layout data and does no sorting.
        /// Load sets up alpha and camera components for all modules afterwards.
        /// </summary>
        protected void LoadModule(RuntimeBuildingModule value)
        {
            if (value == null) return;
            if (value.IndexID >= 0 && modules.TryExists((x) => x.IndexID == value.IndexID))
                Debug.LogException(new System.ArgumentException(string.Format("Module with indexID:{0} already exists!", value.IndexID)));

            var construction = Construction;
            if (construction != null)
            {
                modules.Add(value);
                value.Releasing += OnReleaseModule;
            }
        }
        /// <summary>
        /// Mirrors an existing runtime module into the saved layout under its current IndexID,
        /// without sorting.
        /// </summary>
        public void AddModuleToData(RuntimeBuildingModule value)
        {
            var construction = Construction;
            if (construction != null)
            {
                PlayerBuildingModule dataModule = new PlayerBuildingModule(value.module) { IndexID = value.IndexID };
                construction.Layout.AddModule(dataModule);
            }
        }
        /// <summary>
        /// Modules that are not in the list are ignored. The old IndexID is captured before being
        /// reset to -1, so the matching saved layout module can be removed. Unsubscribing first
        /// means OnReleaseModule will not run for this module later. The remaining modules are then
        /// renumbered.
        /// </summary>
        protected void RemoveModule(RuntimeBuildingModule module)
        {
            if (module == null) return;

            int index = modules.IndexOf((x) => x == module);
            if (index < 0) return;

            int indexID = module.IndexID;
            module.IndexID = -1;

            module.Releasing -= OnReleaseModule;
            modules.RemoveAt(index);
            var construction = Construction;
            if (construction != null)
            {
                construction.Layout.RemoveModule(indexID);
            }

            SortModules();
        }
        /// <summary>
        /// Sorts runtime modules with NewRuntimeBuildingModuleYPosComparer and sets each IndexID to
        /// its new position. Each runtime module claims the first saved module with the same name
        /// that is still unclaimed and gives it the same index. For example, two saved modules
        /// named alike are matched in their saved order to the first and second sorted runtime
        /// modules of that name. Saved modules with no match keep their old index. The saved list
        /// is then sorted with DataModuleComparer.
        /// </summary>
        public void SortModules()
        {
            if (modules.IsNullOrEmpty()) return;

            PlayerBuilding construction = Construction;
            modules.Sort(NewRuntimeBuildingModuleYPosComparer.Default);
            List<PlayerBuildingModule> alreadyTaken = new List<PlayerBuildingModule>();
            for (int i = 0; i < modules.Count; i++)
            {
                RuntimeBuildingModule module = modules[i];
                module.IndexID = i;

                PlayerBuildingModule dataModule = construction.Layout.Modules.FirstOrDefault(x => x.Name == module.module.name && !alreadyTaken.Contains(x));
                if (dataModule != null)
                {
                    alreadyTaken.Add(dataModule);
                    dataModule.IndexID = i;
                }
            }

            construction.Layout.Modules.Sort(new DataModuleComparer());
        }
        /// <summary>
        /// Subscribed by AddModule and LoadModule. Drops a released module from the runtime list
        /// and marks it -1, but leaves the saved layout untouched.
        /// </summary>
        protected void OnReleaseModule(RuntimeObject source)
        {
            var module = source as RuntimeBuildingModule;
            if (module != null)
            {
                modules.Remove(module);
                module.IndexID = -1;
            }
        }
        /// <summary>
        /// Unsubscribes before releasing, so the module stays in the modules list with its IndexID.
        /// </summary>
        public void RemoveView(RuntimeBuildingModule runtimeBuildingModule)
        {
            runtimeBuildingModule.Releasing -= OnReleaseModule;
            runtimeBuildingModule.Release();
        }
        /// <summary>
        /// Linear search by IndexID. Returns null when no module carries that index, for example
        /// after a release reset it to -1.
        /// </summary>
        public RuntimeBuildingModule GetModuleByIndex(int index)
        {
            for (int i = 0; i < modules.Count; i++)
            {
                RuntimeBuildingModule module = modules[i];
                if (module.IndexID == index) return module;
            }
            return null;
        }

        /// <summary>
        /// Returns null when construction alpha is off or the object is null. An ALWAYS_ALPHA tag
        /// turns alpha on, a NEVER_ALPHA tag turns it off, and untagged objects default to on.
        /// Enabling is always set to Override and value to Multiply.
        /// </summary>
        public static AlphaComponent DecorInitAlphaComponent(GameObject go)
        {
            if (!AlphaComponent.ConstructionAlpha) return null;

            if (go == null) return null;

            bool alphaValue = false;
            bool hasValue = false;
            var tagcomp = go.GetComponent<TagComponent>();
            if (tagcomp)
            {
                if (tagcomp.HasTag(GameTags.ALWAYS_ALPHA))
                {
                    alphaValue = true;
                    hasValue = true;
                }
                else if (tagcomp.HasTag(GameTags.NEVER_ALPHA))
                {
                    alphaValue = false;
                    hasValue = true;
                }
            }
            
            var alphacomp = AlphaComponent.Require(go);
            alphacomp.enablingPolicy = AlphaComponent.EnablingPolicy.Override;
            alphacomp.valuePolicy = AlphaComponent.ValuePolicy.Multiply;
            if (hasValue)
                alphacomp.on = alphaValue;
            else alphacomp.on = true;

            return alphacomp;
        }

        /// <summary>
        /// Sets up an alpha component on every renderer under the module, including inactive ones
        /// and excluding particle renderers. A renderer is below when its bounds' top is at or
        /// under the root's Y plus LowDecorMinHeight. Tags decide first; otherwise a below renderer
        /// inherits enabling, overrides its value and keeps shadows at full alpha, while any other
        /// renderer inherits enabling and is turned on.
        /// </summary>
        public static void ModuleInitAlphaComponent(RuntimeBuildingModule module)
        {
            if (!AlphaComponent.ConstructionAlpha) return;

            if (module == null) return;
            var go = module.GameObject;
            if (go == null) return;

            var root = go.transform.root;
            var rootpos = root.transform.position;
            var rootY = rootpos.y;
            var low = rootY + RuntimeBuildingModulePool.LowDecorMinHeight;

            var rendrs = go.GetComponentsInChildren<Renderer>(true);
            for (var i = 0; i < rendrs.Length; i++)
            {
                var rendr = rendrs[i];
                if (rendr is ParticleSystemRenderer) continue;

                var bounds = rendr.bounds;
                var skinnedMeshRenderer = rendr as SkinnedMeshRenderer;
                // A skinned mesh that does not update offscreen uses its local bounds, moved so
                // the centre sits on the root position. Its height test therefore uses the root's
                // Y plus its local extent.
                if (skinnedMeshRenderer && !skinnedMeshRenderer.updateWhenOffscreen)
                {
                    bounds = skinnedMeshRenderer.localBounds;
                    bounds.center = rootpos;
                }

                var extentsqrmag = bounds.extents.sqrMagnitude;
                // A renderer with zero-size bounds that has a MeshFilter is destroyed together
                // with that filter and gets no alpha component. A zero-size renderer without a
                // MeshFilter is still processed.
                if (extentsqrmag <= 0){
                    MeshFilter filter;
                    if ((filter = rendr.GetComponent<MeshFilter>()) != null)
                    {
                        filter.Destroy();
                        rendr.Destroy();
                        continue;
                    }
                }

                var always = rendr.name.StartsWith("clickarea");
                // Compares the top edge, centre plus extent, against the threshold. A renderer
                // whose top sits exactly on the threshold still counts as below.
                var isBelow = bounds.center.y + bounds.extents.y <= low;
                always |= !isBelow;

                var hasValue = false;
                var tagcomp = rendr.gameObject.GetComponent<TagComponent>();
                if (tagcomp)
                {
                    if (tagcomp.HasTag(GameTags.ALWAYS_ALPHA))
                    {
                        hasValue = true;
                        always = true;
                    }
                    else if (tagcomp.HasTag(GameTags.NEVER_ALPHA))
                    {
                        hasValue = true;
                        always = false;
                    }
                }

                var alphacomp = AlphaComponent.Require(rendr.gameObject);
                if (hasValue)
                {
                    alphacomp.enablingPolicy = AlphaComponent.EnablingPolicy.Override;
                    alphacomp.on = always;
                }
                else if (isBelow)
                {
                    alphacomp.enablingPolicy = AlphaComponent.EnablingPolicy.Inherits;
                    alphacomp.on = true;
                    alphacomp.valuePolicy = AlphaComponent.ValuePolicy.Override;
                    alphacomp.shadowPolicy = AlphaComponent.ShadowPolicy.AtOne;
                }
                else
                {
                    alphacomp.enablingPolicy = AlphaComponent.EnablingPolicy.Inherits;
                    alphacomp.on = always;
                }
            }
        }
        private void ModuleInitCameraDetector(RuntimeBuildingModule value)
        {
            // Requires the module to have a GameObject whenever construction alpha is on.
            if (AlphaComponent.ConstructionAlpha)
                CameraCollisionDetector.Require(value.GameObject).broadCastToRoot = true;
        }

        /// <summary>
        /// Releases each decor without removing saves or list entries. Utilize empties the lists
        /// afterwards.
        /// </summary>
        public void RemoveDecorsNoData()
        {
            for (int i = modules.Count - 1; i >= 0; i--)
            {
                RuntimeBuildingModule module = modules[i];
                for (int j = module.decors.Count - 1; j >= 0; j--)
                {
                    Decor decor = module.decors[j];
                    decor.Release(false);
                }
            }
        }

        public void Utilize()
        {
            // Order matters: decors are released while the module lists still reference them, and
            // only then are the modules themselves released.
            RemoveDecorsNoData();

            ClearContractDecors();
            ClearExtraDecors();

            // Walks backwards so that, if a release raises Releasing and OnReleaseModule removes
            // the current module, the remaining indices stay valid. The final Clear drops any
            // modules still listed.
            for (int i = modules.Count - 1; i >= 0; i--)
            {
                var module = modules[i];
                module.decors.Clear();
                modules[i].Release();
            }
            modules.Clear();
        }

        /// <summary>
        /// Returns -1 when the wrapper, placing building or building entity is missing. Load,
        /// AssembleRandom and Change turn that into a rejected promise.
        /// </summary>
        protected int GetBaseConstructionID()
        {
            if (placingWrapper == null) return -1;

            IPlacingBuilding placingBuilding = placingWrapper.placingBuilding;
            if (placingBuilding == null) return -1;

            BuildingEntity buildingEntity = placingBuilding.BuildingEntity;
            if (buildingEntity == null) return -1;

            return buildingEntity.ID;
        }

        /// <summary>
        /// Subclasses do the actual assembly. The public wrappers store lastRequest and resolve
        /// their own promise after these promises settle, even when they fail.
        /// </summary>
        protected abstract IPromise DoLoad(BuildingRequest request);
        protected abstract IPromise DoAssembleRandom(BuildingRequest request);
        protected abstract IPromise DoChange(BuildingRequest request);
        protected abstract BuildingModule NeededModule(int floor);

        #region RandomDecorSetter
        protected class RandomDecorSetter
        {
            /// <summary>
            /// Makes as many random picks as the set has names, possibly repeating names, and asks
            /// the getter for the resource named by the set name, a dot and the decor name. The
            /// first non-null result is returned. Empty names are logged and skipped, and null
            /// comes back when every pick fails or the set is empty.
            /// </summary>
            public static RuntimeDecor GetRandomValidDecorFromSet(BuildingDecorSet decorSet, System.Func<string, RuntimeDecor> getter)
            {
                int count = decorSet.decorNames.Count;
                for (int i = 0; i < count; i++)
                {
                    var name = decorSet.decorNames.GetRandom();
                    if (string.IsNullOrEmpty(name))
                    {
                        Debug.LogError("so null");
                        continue;
                    }

                    var decor = getter(decorSet.name + '.' + name);
                    if (decor != null) return decor;

                    Debug.LogWarning("Unable to get resource " + decorSet.name + "." + name);
                }

                return null;
            }
        }
        #endregion
    }
    #endregion
}
