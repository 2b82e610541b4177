/*
 * Analyzer plug-ins that rebuild configuration data from the analyzed buildings and compare it
 * with what GameData held when Start ran. DumpBuildingModules keeps the first entity seen for each
 * module name and maps module names to building IDs, and DumpDecors collects distinct decor
 * entities from module points. DumpDecorSets collects the sets dispatched after all buildings are
 * done. Each of these three can render its result as sorted XML and diff it against its Start
 * snapshot, while CopyCoders only gathers the path passed with each decor set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Brineria;
using Brineria.Game;
using Brineria.Game.Config;
using Brineria.Game.Xml;
using BRARIMEX.Data;
using BRARIMEX.Extensions;
using UnityEngine;

public class DumpBuildingModules : IAnalyzer, IBuildingAnalyzer, IRuntimeModuleAnalyzer
{
    protected readonly BuildingModuleEntityXml buildingModuleConverter = new BuildingModuleEntityXml();
    protected readonly BuildingModuleEntityComparer buildingModuleEntityComparer = BuildingModuleEntityComparer.Default;
    XName XName = "BuildingModules";

    /// <summary>
    /// Holds the IDs that reached ProcessBuilding; End reports every GameData building missing from
    /// it.
    /// </summary>
    private HashSet<int> buildings;

    /// <summary>
    /// Maps each module name to the building IDs it was seen in, with a repeat for every
    /// occurrence.
    /// </summary>
    public Dictionary<string, List<int>> buildingMapping;

    /// <summary>
    /// Holds the first entity stored for each module name; this is what GetBuildingsXml renders.
    /// </summary>
    public Dictionary<string, BuildingModuleEntity> dump;

    public bool WarnFbx;
    private XElement oldBuildings;

    public void ProcessBuilding(BuildingEntity building)
    {
        buildings.Add(building.ID);
    }

    public void Start()
    {
        buildings = new HashSet<int>();
        // Start runs after Analyze has cleared GameData and loaded the XML, so this snapshot is
        // the baseline that GetDiff compares against.
        oldBuildings = SortBuildings(GameData.BuildingModules.ToList());

        dump = new Dictionary<string, BuildingModuleEntity>();
        buildingMapping = new Dictionary<string, List<int>>();
    }

    public void End()
    {
        var joiner = new XmlFormat.Joiner("\n");
        foreach (KeyValuePair<string, List<int>> pair in buildingMapping)
        {
            // Each ID is prefixed by a space, so a module used by buildings 5 and 7 gives "name :
            // 5 7".
            joiner.Write(pair.Key + " : " + pair.Value.Aggregate(string.Empty, (s, it) => s + " " + it));
        }

        foreach (BuildingEntity building in GameData.Buildings)
        {
            if (buildings.Contains(building.ID))
            {
                continue;
            }

            // Skipped buildings tagged OLD are only logged, while any other skipped building is
            // logged as an error.
            if (building.HasTag(GameTags.OLD))
            {
                Debug.Log("Ignored OLD building: " + building.ID);
            }
            else
            {
                Debug.LogError("Ignored building: " + building.tags + " " + building.ID + " " + building);
            }
        }

        Debug.Log("Modules count: " + dump.Count);
        Debug.Log("Buildings count: " + buildings.Count);
        Debug.Log("mapping");

        Debug.Log(joiner.Flush());

        // Only the mapping is dropped here; dump stays available for GetBuildingsXml and GetDiff.
        buildingMapping = null;
    }

    public XElement GetBuildingsXml()
    {
        return SortBuildings(dump.Values.ToList());
    }

    public string GetDiff(bool showAll = false)
    {
        return XMLUtils.GetDiff(oldBuildings, GetBuildingsXml(), showAll);
    }

    private XElement SortBuildings(List<BuildingModuleEntity> list)
    {
        // Sort reorders the list in place, so callers pass a fresh list (ToList in Start,
        // dump.Values.ToList for output).
        list.Sort(buildingModuleEntityComparer);
        var xml = new XElement(XName);
        foreach (BuildingModuleEntity it in list)
        {
            xml.Add(buildingModuleConverter.ToXml(it));
        }
        return xml;
    }

    public void Clear()
    {
    }

    public void ProcessRuntimeModule(BuildingEntity entity, RuntimeBuildingModule runtimeModule, UnityEngine.Object rawObject, string path)
    {
        if (!BuildingsAnalyzer.SatisfyModule(runtimeModule.module))
        {
            return;
        }

        string key = runtimeModule.module.name;
        if (!buildingMapping.ContainsKey(key))
        {
            buildingMapping.Add(key, new List<int>());
        }
        buildingMapping[key].Add(entity.ID);
        // Only the first runtime module with a given name is stored; a later one whose entity
        // index differs from its module index is logged as having multiple indexes.
        if (dump.ContainsKey(runtimeModule.module.name))
        {
            if (runtimeModule.module.entity.index != runtimeModule.module.index) 
            {
                Debug.LogError("multiple indexes in module " + runtimeModule.module.name);
            }

            return;
        }
        // Copies the module's index into its entity before storing it, so the dumped entity
        // carries that index.
        runtimeModule.module.entity.index = runtimeModule.module.index;
        dump.Add(runtimeModule.module.name, runtimeModule.module.entity); 

        var pass = path != null && path.EndsWith(".fbx");
        if (WarnFbx && pass)
        {
            Debug.LogError("Atata, fbx with decors " + path);
        }
    }
}

public class DumpDecors : IAnalyzer, IRuntimeModuleAnalyzer
{
    const string XName = "Decors";
    public List<DecorEntity> decors;
    private XElement oldDecors;
    protected DecorEntityXml decorEntityConverter = DecorEntityXml.Default;
    protected DecorEntityComparer decorEntityComparer = DecorEntityComparer.Default;

    public void Start()
    {
        decors = new List<DecorEntity>();
        oldDecors = SortDecors(GameData.Decors.ToList());
    }

    public void End()
    {
        Debug.Log("Decors count: " + decors.Count);
    }

    public XElement GetDecorsXml()
    {
        return SortDecors(decors);
    }

    public string GetDiff(bool showAll = false)
    {
        return XMLUtils.GetDiff(oldDecors, GetDecorsXml(), showAll);
    }

    private XElement SortDecors(List<DecorEntity> list)
    {
        list.Sort(decorEntityComparer);
        var xml = new XElement(XName);
        foreach (DecorEntity it in list)
        {
            xml.Add(decorEntityConverter.ToXml(it));
        }
        return xml;
    }

    public void Clear()
    {
        decors = null;
    }

    public void ProcessRuntimeModule(BuildingEntity entity, RuntimeBuildingModule runtimeModule, UnityEngine.Object rawObject, string path)
    {
        foreach (ModulePointEntity point in runtimeModule.module.entity.Points)
        {
            FromEntity(point);
        }
    }

    protected void FromEntity(ModulePointEntity point)
    {
        if (!point.IsDecor)
        {
            return;
        }
        DecorEntity entity = point.DecorEntity;
        if (entity == null)
        {
            return;
        }

        // Deduplicates with the list's own equality check, so an entity shared by several points
        // is added once and its set is looked up only once.
        if (decors.Contains(entity))
        {
            return;
        }
        decors.Add(entity);

        // Entities that already have states are left as they are; only the ones without states get
        // a default state from their set.
        if (!entity.states.IsNullOrEmpty())
        {
            return;
        }
        DecorSetParser.GetByName(entity.set, it =>
        {
            if (it == null)
            {
                Debug.LogError("Decor set is null: " + entity.set);
                // A missing set leaves an empty list instead of null, so later code can read the
                // states without a null check.
                entity.states = entity.states ?? new List<DecorStateEntity>();
                return;
            }
            if (entity.states == null || entity.states.Count < 1)
            {
                // The default is a single state at index 0 whose views are all of the set's decor
                // names and whose attach bone is empty.
                entity.states = new List<DecorStateEntity> {new DecorStateEntity {index = 0, views = it.decorNames, attachBone = string.Empty}};
            }
        });
    }
}

public class DumpDecorSets : IAnalyzer, IDecorSetAnalyzer
{
    const string XName = "Decors";
    public List<BuildingDecorSet> sets;
    private XElement oldDecors;
    protected BuildingDecorSetXml buildingDecorSetConverter = BuildingDecorSetXml.Default;
    protected DecorSetComparer decorEntityComparer = DecorSetComparer.Default;
    
    public void Start()
    {
        sets = new List<BuildingDecorSet>();
        oldDecors = SortDecors(GameData.BuildingDecorSets.ToList());
    }

    public void End()
    {
        Debug.Log("Decor sets count: " + sets.Count);
    }

    public XElement GetDecorsXml()
    {
        return SortDecors(sets);
    }

    public string GetDiff(bool showAll = false)
    {
        return XMLUtils.GetDiff(oldDecors, GetDecorsXml(), showAll);
    }

    private XElement SortDecors(List<BuildingDecorSet> list)
    {
        list.Sort(decorEntityComparer);
        var xml = new XElement(XName);
        foreach (BuildingDecorSet it in list)
        {
            xml.Add(buildingDecorSetConverter.ToXml(it));
        }
        return xml;
    }

    public void Clear()
    {
        sets = null;
    }

    public void ProcessDecorSet(BuildingDecorSet decorSet, List<RuntimeBuildingModule> modules, string path)
    {
        // BuildingsAnalyzer looks up each set name once, so the list is not checked for repeats.
        sets.Add(decorSet);
    }
}

public class CopyCoders : IAnalyzer, IDecorSetAnalyzer
{
    public HashSet<string> decorPaths;

    public void Start()
    {
        decorPaths = new HashSet<string>();
    }

    public void End()
    {
    }

    public void Clear()
    {
        decorPaths = null;
    }

    public void ProcessDecorSet(BuildingDecorSet decorSet, List<RuntimeBuildingModule> modules, string path)
    {
        // BuildingsAnalyzer passes a null path for every set, so in that flow this set ends up
        // holding only null.
        decorPaths.Add(path);
    }
}
