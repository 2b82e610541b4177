/*
 * Builds BuildingEntity objects from "Building" elements by parsing many compact attribute
 * strings: slot prices, level settings, drops, required items, unlocks, professionals, required
 * buildings and territories, and jobs. Module overrides come from child elements whose names are
 * listed in moduleNames. Most lists skip entries that do not parse, but some formats index parts
 * directly and depend on entries having enough parts. Pooled DynamicArray<TextPiece> buffers are
 * borrowed from Lazy and handed back after use. ToXml writes only a small subset of fields, so a
 * building does not survive a full round trip.
 */
namespace Brineria.Game.Xml
{
    using System;
    using System.Collections.Generic;
    using Brineria.Xml;
    using UnityEngine;
    using System.Xml.Linq;
    using CityBuilder.Buildings;
    using BRARIMEX;
    using BRARIMEX.Collections;
    using Brineria.ResourceSystem;

    public class BuildingXml : XConverter<BuildingEntity>
    {
        /// <summary>
        /// The store tab id is read with TryParse, so a missing or non-numeric value leaves
        /// storeTabID unchanged.
        /// </summary>
        public static readonly XName TabXName = "tab";

        public const string ID = "id";
        public const string NameValue = "name";
        public const string SizeX = "buildZoneX";
        public const string SizeY = "buildZoneY";
        public const string Category = "building_class";
        public const string Prefabs = "prefabs";
        public const string RequireRoad = "neer";
        public const string RequireWater = "neew";
        public const string ContractID = "delivery_type";
        public const string VisualID = "visid";
        public const string Drop = "cidrop";
        public const string Tags = "tags";
        public const string RequireItems = "collreq";
        public const string WillOpenBuildings = "willOpenBuildings";
        public const string ConstructionType = "construction_type";
        public XName xRequiredBuildings = "req_building";
        public XName xRequiredTerritories = "req_area";
        public XName AllowBuy = "buy";
        public XName xSlotPriceOnLevel = "slots_price_on_level";
        public XName xLevelsConfig = "count_price_on_level";
        public XName xLockedDescription = "locked_description";
        public XName xLockedIcon = "locked_icon";

        public const string SpawnProfessionals = "spawnProfessionals";
        public const string SpawnCars = "spawn_cars";
        public const string job_ids = "job_ids";
    	/// <summary>
    	/// These two constants feed EliteValue and the Y component of IconOffset in ToObject.
    	/// </summary>
    	public const string ElitnessValue = "offsetX";
    	public const string IconOffset = "offsetY";

        public const char TagDelimiter = ' ';
        public const char PrefabDelimiter = ',';
        public const char DropDelimiter = ';';
        public const char DropValueDelimiter = ',';
        public const char PofessionalsDelimiter = ';';
        
        protected static BuildingXml defaultConverter;

        public BuildingXml() : this("Building")
        {
        }

        public BuildingXml(string name) : base(name)
        {
        }

        public static BuildingXml Default
        {
            get
            {
                return defaultConverter ?? (defaultConverter = new BuildingXml());
            }
        }

        public const string NextTier = "nextTier";
        public const string WorkingProfID = "working_prof_id";

        public const string BuildTime = "delivery_time";

        public override BuildingEntity ToObject(XElement xml)
        {
            // When attributes are absent, ID and ContractID default to -1, AllowBuy to true, other
            // numbers to 0 and flags to false; Name stays null.
            var building = new BuildingEntity
            {
                ID = (int?) xml.Attribute(ID) ?? -1,
                Name = (string) xml.Attribute(NameValue),
                EliteValue = (int?) xml.Attribute(ElitnessValue) ?? 0,
                Category = (CityBuilder.Buildings.Data.BuildingClass) ((int?) xml.Attribute(Category) ?? 0),
                SizeX = (int?) xml.Attribute(SizeX) ?? 0,
                SizeY = (int?) xml.Attribute(SizeY) ?? 0,
                RequireRoad = (bool?) xml.Attribute(RequireRoad) ?? false,
                RequireWater = (bool?) xml.Attribute(RequireWater) ?? false,
                AllowBuy = (bool?) xml.Attribute(AllowBuy) ?? true,
                ContractID = (int?) xml.Attribute(ContractID) ?? -1,
                buildingConstructionType = (ComplexConstructionType)((int?) xml.Attribute(ConstructionType) ?? 0),
                VisualID = (int?) xml.Attribute(VisualID) ?? 0,
                WorkingProfessionalID = (int?) xml.Attribute(WorkingProfID) ?? 0,
                buildTime = (int?) xml.Attribute(BuildTime) ?? 0,
                lockedDescription = (string)xml.Attribute(this.xLockedDescription) ?? string.Empty
            };

            // Slot prices are comma-separated entries of '='-separated parts: part 0 is the level
            // and part 2 the coin price, while part 1 is not read. For example "3=0=500" gives a
            // level-3 condition and a 500-coin price. Each entry needs at least three parts.
            var slotPriceStr = (TextPiece)((string)xml.Attribute(this.xSlotPriceOnLevel) ?? string.Empty);
            building.jobQueueInfo = new DynamicArray<JobQueueInfoEntity>();
            if (!slotPriceStr.IsEmpty)
            {
                var left = DynamicArray<TextPiece>.Lazy.Get();
                slotPriceStr.Split(",", left);
                var equation = DynamicArray<TextPiece>.Lazy.Get();
                for (int i = 0; i < left.size; i++)
                {
                    // The equation buffer is shared across entries, so it is cleared to keep
                    // indexes 0 and 2 pointing at the current entry.
                    equation.Clear();
                    var textPiece = (TextPiece)left.array[i].AsText();
                    textPiece.Split('=', equation);
                    var levelIndex = equation[0].AsInt32();
                    var needMoney = equation[2].AsInt32();
                    var jobQueueInfo = new JobQueueInfoEntity();
                    jobQueueInfo.price = new DynamicArray<GameEntityCount>();
                    jobQueueInfo.conditions = new DynamicArray<IGameConditionEntity>();
                    // A level of 0 adds no condition and a price of 0 adds no price, but the queue
                    // slot is still added with empty lists.
                    if (levelIndex > 0)
                    {
                        jobQueueInfo.conditions.Add(PlayerCondition.Level(levelIndex));
                    }
                    
                    if (needMoney > 0)
                    {
                        jobQueueInfo.price.Add(new GameEntityCount(GameEntity.Coins, needMoney));
                    }

                    building.jobQueueInfo.Add(jobQueueInfo);
                }
                // Both pooled buffers go back to Lazy once every entry has been parsed.
                DynamicArray<TextPiece>.Lazy.Return(left);
                DynamicArray<TextPiece>.Lazy.Return(equation);
            }

            // lockedIcon is set only for a non-empty value; otherwise it keeps its default.
            var xTabStr = (string)xml.Attribute(this.xLockedIcon);
            if (!string.IsNullOrEmpty(xTabStr))
            {
                building.lockedIcon = AssetUri.Parse(xTabStr);
            }

            int val;
            if (int.TryParse((string) xml.Attribute(TabXName), out val))
                building.storeTabID = val;
            
            if (int.TryParse((string) xml.Attribute(NextTier), out val))
                building.NextTierId = val;

            // On load, a BusStation category is remapped to Material.
            if (building.Category == CityBuilder.Buildings.Data.BuildingClass.BusStation)
                building.Category = CityBuilder.Buildings.Data.BuildingClass.Material;

            // Only the Y component comes from the attribute; X and Z are 0.
            building.IconOffset = new Vector3(0, (float?) xml.Attribute(IconOffset) ?? 0f, 0f);

			// Level settings are comma-separated
			// "level=count[=moneyPrice[=coinsPrice[=buildTime]]]" entries. For example
			// "2=5=100=0=30" gives level 2, count 5, moneyPrice 100, coinsPrice 0 and buildTime
			// 30.
			var levelsValue = (TextPiece)(string)xml.Attribute(this.xLevelsConfig);
            building.levels = new DynamicArray<BuildingLevelSettingsEntity>();
            if (!levelsValue.IsEmpty)
            {
                var left = DynamicArray<TextPiece>.Lazy.Get();
                levelsValue.Split(",", left);
                for (int i = 0; i < left.size; i++)
                {
                    var pairStr = left.array[i].AsText();
                    var config = pairStr.Split('=');
                    // Entries with fewer than two parts, or with a non-numeric level or count, are
                    // dropped entirely.
                    if (config.Length < 2)
                    {
                        continue;
                    }
                    int retInt;
                    if (!int.TryParse(config[0], out retInt))
                    {
                        continue;
                    }
                    var level = retInt;
                    if (!int.TryParse(config[1], out retInt))
                    {
                        continue;
                    }
                    var count = retInt;
                    var entity = new BuildingLevelSettingsEntity() { level = level, count = count, };
                    var index = 2;
                    // Optional parts that are missing or non-numeric leave the entity's defaults
                    // in place.
                    if (config.Length > index)
                    {
                        if (int.TryParse(config[index], out retInt))
                        {
                            entity.moneyPrice = retInt;
                        }
                    }
                    index = 3;
                    if (config.Length > index)
                    {
                        if (int.TryParse(config[index], out retInt))
                        {
                            entity.coinsPrice = retInt;
                        }
                    }
                    index = 4;
                    if (config.Length > index)
                    {
                        if (int.TryParse(config[index], out retInt))
                        {
                            entity.buildTime = retInt;
                        }
                    }
                    building.levels.Add(entity);
                }
                DynamicArray<TextPiece>.Lazy.Return(left);
            }

            // The tags attribute must be present, because it is split on spaces without a null
            // fallback, unlike the attributes below.
            building.tags += ((string) xml.Attribute(Tags)).Split(TagDelimiter);
            building.EntityStatus = XmlFormat.ToEntityStatus(xml, "s");

            // Drops are ';'-separated entries "event,item,chance". All three parts are required;
            // with fewer parts the indexing throws, while non-numeric parts only leave the default.
            var drops = ((string) xml.Attribute(Drop) ?? string.Empty).Split(new[] { DropDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            building.Drop.Capacity = drops.Length;
            foreach (var drop in drops)
            {
                var parts = drop.Split(new[] { DropValueDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                var dropEntity = new DropEntity();
                int value;
                if (int.TryParse(parts[0], out value))
                    dropEntity.Event = (DropEvent) value;
                if (int.TryParse(parts[1], out value))
                    dropEntity.ItemID = value;
                if (int.TryParse(parts[2], out value))
                    dropEntity.Chance = value;
                building.Drop.Add(dropEntity);
            }

            // Required items are ';'-separated "itemId,count" pairs, and each pair needs a comma
            // because parts[1] is read. Ids that are non-numeric or not positive skip the pair,
            // and so does a non-numeric count. For example "12,3;0,5" yields one ItemCount with id
            // 12 and count 3.
            var requireItems = ((string) xml.Attribute(RequireItems) ?? string.Empty).Split(new[] { DropDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            building.RequireItems.Capacity = requireItems.Length;
            foreach (var ri in requireItems)
            {
                var parts = ri.Split(DropValueDelimiter);
                int itemId;
                if (!int.TryParse(parts[0], out itemId))
                    continue;
                if (itemId <= 0)
                    continue;
                var itemCount = new ItemCount(itemId);
                int count;
                if (!int.TryParse(parts[1], out count))
                    continue;
                itemCount.Count = count;
                building.RequireItems.Add(itemCount);
            }

            // Unlocked building ids are ';'-separated; non-numeric ids are skipped, but zero and
            // negative ids are kept.
            foreach (var openBuildingStr in ((string) xml.Attribute(WillOpenBuildings) ?? string.Empty).Split(new[] { DropDelimiter }, StringSplitOptions.RemoveEmptyEntries))
            {
                int buildingId;
                if (!int.TryParse(openBuildingStr, out buildingId))
                    continue;
                building.WillOpenBuildings.Add(buildingId);
            }
            
            // Only positive numeric professional ids are kept.
            var professionals = ((string) xml.Attribute(SpawnProfessionals) ?? string.Empty).Split(new[] { PofessionalsDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            building.SpawnProfessionals.Capacity = professionals.Length;
            foreach (var professionalStr in professionals)
            {
                int prof;
                if (!int.TryParse(professionalStr, out prof))
                    continue;
                if (prof <= 0)
                    continue;
                building.SpawnProfessionals.Add(prof);
            }
            
            // One pooled buffer serves both the building and the territory lists; it is cleared
            // between them and returned just before the method returns.
            var requiredBuildList = DynamicArray<TextPiece>.Lazy.Get();
            var requiredBuildings = (TextPiece)((string) xml.Attribute(this.xRequiredBuildings) ?? string.Empty);
            requiredBuildings.Split(";", requiredBuildList);
            for (int i = 0; i < requiredBuildList.Count; i++)
            {
                var aa = requiredBuildList[i];
                int buildingId;
                // Entries that are not integers are skipped.
                if (!aa.AsInt32(out buildingId)) continue;
                building.RequireBuildings.Add(buildingId);
            }

            var requiredTerritories = (TextPiece)((string) xml.Attribute(this.xRequiredTerritories) ?? string.Empty);
            requiredBuildList.Clear();
            requiredTerritories.Split(";", requiredBuildList);
            for (int i = 0; i < requiredBuildList.Count; i++)
            {
                var aa = requiredBuildList[i];
                int buildingId;
                if (!aa.AsInt32(out buildingId)) continue;
                building.RequireTerritories.Add(buildingId);
            }

            building.buildingModules = new List<BuildingModule>();
            // Elements are gathered name by name, so buildingModules holds all "Floor" overrides
            // first, then "Base" and so on, whatever their order in the document.
            for (int i = 0, count = moduleNames.Length; i < count; i++)
            {
                var moduleOverrides = ModuleOverrideXml.Default.ToObjects(xml.Elements(moduleNames[i]));
                while (moduleOverrides.MoveNext())
                    building.buildingModules.AddRange(moduleOverrides.Current);
            }
            
            // A building without spawn_cars spawns none.
            building.SpawnCars = (int?)(xml.Attribute(SpawnCars)) ?? 0;

            // Job ids are comma-separated integers parsed into building.jobs.
            var jobStr = (TextPiece)(string)xml.Attribute(job_ids);
            jobStr.ParseCSV(",", TextPiece.TryInt32, building.jobs);
            building.jobs.TrimExcess();
            // This loop walks backwards so that RemoveAt does not skip the element that shifts
            // into the freed slot. Values of 0 or below are removed, so "4,0,7" ends as [4, 7].
            for (int i = building.jobs.size - 1; 0 <= i; --i)
            {
                var value = building.jobs.array[i];
                if (0 < value)
                    continue;
                building.jobs.RemoveAt(i);
            }

            DynamicArray<TextPiece>.Lazy.Return(requiredBuildList);
            return building;
        }

        /// <summary>
        /// Only id, name, tags, elite value, category, size, road and water flags, contract id and
        /// visual id are written.
        /// </summary>
        public override XElement ToXml(BuildingEntity value)
        {
            var xml = new XElement(this.XName,
                new XAttribute(ID, value.ID),
                new XAttribute(NameValue, value.Name),
                new XAttribute(Tags, (TagUtility.Try(value.tags).ToCSV(TagDelimiter) ?? string.Empty)),
                new XAttribute(ElitnessValue, value.EliteValue),
                new XAttribute(Category, (int) value.Category),
                new XAttribute(SizeX, value.SizeX),
                new XAttribute(SizeY, value.SizeY),
                new XAttribute(RequireRoad, value.RequireRoad),
                new XAttribute(RequireWater, value.RequireWater),
                new XAttribute(ContractID, value.ContractID),
                new XAttribute(VisualID, value.VisualID));

            return xml;
        }

        /// <summary>
        /// Child element names scanned for module overrides; their order sets the order of
        /// buildingModules.
        /// </summary>
        public static string[] moduleNames = new string[] { "Floor", "Base", "Roof", "Downside", "Part", };
    }
}
