/*
 * Runs a list of pluggable analyzers over building configuration data, moving from buildings to
 * their modules and then to the decor sets those modules reference. Analyze clears every analyzer
 * and the static game data caches, calls Start on each analyzer, then sends each building through
 * ProcessBuilding, which loads its modules and sends each one through ProcessModule. ProcessModule
 * gets a runtime module from the pool and records it in decorSets under every decor set its points
 * reference. When the combined building promise is done, each collected set is looked up and
 * handed to the decor-set analyzers, End is called on every analyzer and the returned promise
 * resolves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brineria;
using Brineria.Game;
using Brineria.Game.Config;
using Brineria.Game.UI;
using Promises;
using BRARIMEX;
using BRARIMEX.Extensions;
using UnityEngine;

public class BuildingsAnalyzer
{
    ///the same as resulting decor sets
    protected Dictionary<string, List<RuntimeBuildingModule>> decorSets;

    ///if set, buildings from this collection will be analyze
    public IList<BuildingEntity> buildings;
    
    /// <summary>
    /// Each entry is cast to IBuildingAnalyzer, IModuleAnalyzer, IRuntimeModuleAnalyzer and
    /// IDecorSetAnalyzer at the matching stage, so one object can take part in several stages.
    /// </summary>
    public List<IAnalyzer> modules = new List<IAnalyzer>();

    public IPromise Analyze()
    {
        var promise = new Deferred();
        // Clearing comes first so that, outside play mode, GameData is emptied before the local
        // XML load below runs.
        ClearCaches();
        
        if(!Application.isPlaying)
        {
            Main.LoadXml(global::Project.Game.Configuration.ConfigSourceType.Local);
        }

        decorSets = new Dictionary<string, List<RuntimeBuildingModule>>();
        
        // Start has to run before any building is processed, because analyzers such as the dumps
        // create their collections and take their GameData snapshots there.
        foreach (IAnalyzer module in modules)
        {
            module.Start();
        }
        
        var promises = new List<IPromise>();
        if (buildings == null)
        {
            buildings = GameData.Buildings.ToList();
        }
        foreach (BuildingEntity building in buildings)
        {
            promises.Add(ProcessBuilding(building));
        }
        // The decor-set stage waits for all buildings, because decorSets is only complete once
        // every module callback has added its sets.
        promises.WhenAll().Done(
            () =>
            {
                foreach (var pair in decorSets)
                {
                    string setName = pair.Key;
                    List<RuntimeBuildingModule> runtimeBuildingModules = pair.Value;
                    DecorSetParser.GetByName(
                        setName,
                        (set) =>
                        {
                            // A missing set is logged together with every module name that
                            // referenced it, no decor-set analyzer sees it, and the remaining sets
                            // still go on.
                            if (set == null)
                            {
                                var sb = new StringBuilder();
                                sb.AppendLine("Fatal: decor set is null " + setName);
                                sb.AppendLine("Used in modules:");
                                foreach (RuntimeBuildingModule module in runtimeBuildingModules)
                                {
                                    sb.Append("   ");
                                    sb.AppendLine(module.module.name);
                                }
                                Debug.LogError(sb);
                                return;
                            }

                            // Decor-set analyzers therefore always receive null as the path.
                            const string path = null;
                            for (var i = 0; i < modules.Count; i++)
                            {
                                var decorSetAnalyzer = modules[i] as IDecorSetAnalyzer;
                                if (decorSetAnalyzer == null)
                                {
                                    continue;
                                }
                                decorSetAnalyzer.ProcessDecorSet(set, runtimeBuildingModules, path);
                            }
                        });
                }
                
                // The dictionary is released once every set name has been looked up, and the next
                // Analyze creates a fresh one.
                decorSets = null;

                for (var i = 0; i < modules.Count; i++)
                {
                    IAnalyzer analyzer = modules[i];
                    analyzer.End();
                }

                promise.Resolve();
            });

        return promise;
    }

    /// <summary>
    /// The pools are always cleared, but the GameData collections, the loader requests and the
    /// config flags are reset only outside play mode, so a running game keeps its loaded data.
    /// </summary>
    public static void ClearData()
    {
        ClearPools();
        if (Application.isPlaying)
        {
            return;
        }
        GameData.BuildingModules.Clear();
        GameData.Decors.Clear();
        GameData.Contracts.Clear();
        GameData.Buildings.Clear();
        GameData.BuildingDecorSets.Clear();
        GameData.BuildingSettings.Clear();

        ObjectLoader.requests.Clear();
        ConfigService.MiscConfig.artistsMode = true;
        ConfigService.MiscConfig.loadingType = Brineria.ResourceSystem.JobRetryType.Instantly;
    }

    public static void ClearPools()
    {
        BuildingModuleParser.entityRequests.Clear();
        
        // ToList takes a snapshot of the pairs, and each pool is cleared with true before the
        // dictionary itself is emptied.
        RuntimeBuildingModulePool.objectPools.ToList().ForEach(x => x.Value.Clear(true));
        RuntimeBuildingModulePool.objectPools.Clear();

        DecorSetParser.decorRequests.Clear();
    }

    /// <summary>
    /// Returns a rejected promise for a null building and for a building filtered out by
    /// SatisfyBuilding, with the same message in both cases. Otherwise it notifies the building
    /// analyzers, then resolves once every module of the building has gone through ProcessModule.
    /// </summary>
    public IPromise ProcessBuilding(BuildingEntity building)
    {
        if (building == null)
        {
            return Defer.Reject("building is null");
        }
        
        if(!SatisfyBuilding(building))
        {
            return Defer.Reject("building is null");
        }

        // Building analyzers are notified before the modules are loaded, so they see the building
        // even if the lookup below finds no modules.
        foreach (IAnalyzer module in modules)
        {
            var buildingAnalyzer = module as IBuildingAnalyzer;
            if (buildingAnalyzer == null)
            {
                continue;
            }
            buildingAnalyzer.ProcessBuilding(building);
        }

        var task = new Deferred();

        BuildingModuleParser.GetByID(building.ID, (entity)=>
        {
            // A missing entity and an entity without a module list both reject the task.
            List<BuildingModule> moduleEntities = entity != null ? entity.buildingModules : null;
            if (moduleEntities == null)
            {
                task.Reject("No building modules in building " + building.ID);
                return;
            }

            var moduleCount = moduleEntities.Count;
            var promises = new List<IPromise>();
            for (var i = 0; i < moduleCount; i++)
            {
                BuildingModule moduleEntity = moduleEntities[i];
                promises.Add(ProcessModule(entity, moduleEntity));
            }
            promises.WhenAll().Done(task.Resolve);
        });

        return task;
    }

    /// <summary>
    /// Notifies the module analyzers, then asks the pool for a runtime instance under the module's
    /// name adjusted for this building. It indexes that instance's decor sets and hands it to the
    /// runtime-module analyzers before resolving.
    /// </summary>
    protected IPromise ProcessModule(BuildingEntity entity, BuildingModule module)
    {
        if (module == null)
        {
            return Defer.Reject("module is null");
        }

        // SatisfyModule accepts everything, so in practice only a null module is rejected here.
        if(!SatisfyModule(module))
        {
            return Defer.Reject("module is null");
        }

        for (var i = 0; i < modules.Count; i++)
        {
            var moduleAnalyzer = modules[i] as IModuleAnalyzer;
            if (moduleAnalyzer == null)
            {
                continue;
            }
            moduleAnalyzer.ProcessModule(entity, module);
        }

        var deferred = new Deferred();

        string adjustedName;
        adjustedName = module.AdjustedName(entity);

        RuntimeBuildingModulePool.Get(adjustedName, module, entity, (runtimeModule) =>
        {
            if (runtimeModule == null)
            {
                deferred.Reject("no runtime module " + adjustedName + " entityId: " + entity.ID + " module: " + module);
                return;
            }
            // These stay null, so runtime-module analyzers always receive null for both the path
            // and the raw object.
            string path = null;
            UnityEngine.Object rawObject = null;

            //collect decor sets
            foreach (ModulePointEntity point in module.entity.Points)
            {
                if (point.type != ModulePointType.Decor)
                {
                    continue;
                }
                DecorEntity decorEntity = point.DecorEntity;
                if (decorEntity == null)
                {
                    Debug.LogError("Decor entity in null: " + point);
                    continue;
                }
                string set = decorEntity.set;
                List<RuntimeBuildingModule> classed;
                // The same runtime module is appended once for every decor point of a set, with no
                // check for repeats.
                if (decorSets.TryGetValue(set, out classed))
                {
                    classed.Add(runtimeModule);
                }
                else
                {
                    decorSets.Add(set, new List<RuntimeBuildingModule> { runtimeModule });
                }
            }

            for (var i = 0; i < modules.Count; i++)
            {
                var analyzer = modules[i] as IRuntimeModuleAnalyzer;
                if (analyzer == null)
                {
                    continue;
                }
                analyzer.ProcessRuntimeModule(entity, runtimeModule, rawObject, path);
            }

            deferred.Resolve();
        });

        return deferred;
    }

    public void ClearCaches()
    {
        foreach (IAnalyzer analyzer in modules)
        {
            analyzer.Clear();
        }
        ClearData();
    }
    
    /// <summary>
    /// Helicopter parkings and bus stations are accepted outright, and any other building is
    /// accepted unless its constructions-window category is None, Seasons or Legacy. For example, a
    /// Legacy building is rejected, so no analyzer sees it and it is reported among the ignored
    /// buildings in DumpBuildingModules.End.
    /// </summary>
    public static bool SatisfyBuilding(global::Brineria.Game.BuildingEntity entity)
    {
        if (entity == null)
        {
            return false;
        }
        if (entity.Category == CityBuilder.Buildings.Data.BuildingClass.ParkingHelicopters)
        {
            return true;
        }
        if (entity.Category == CityBuilder.Buildings.Data.BuildingClass.BusStation)
        {
            return true;
        }
        ConstructionsWindowTools.Category category = WindowTools.constructions.GetCategory(entity);
        switch (category)
        {
            case ConstructionsWindowTools.Category.None:
            case ConstructionsWindowTools.Category.Seasons:
            case ConstructionsWindowTools.Category.Legacy:
                return false;
            default:
                return true;
        }
    }
    
    /// <summary>
    /// Accepts every module; BuildingsAnalyzer, DumpBuildingModules and ValidateHolders all call
    /// it, so a filter placed here would apply to all of them.
    /// </summary>
    public static bool SatisfyModule(BuildingModule module)
    {
        return true;
    }
}
