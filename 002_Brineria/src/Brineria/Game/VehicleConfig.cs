/*
 * Builds vehicle data from two XML strings and answers lookups on it. LoadCategories fills an
 * id-to-name map, LoadCars replaces the vehicle list, and GetPrefabs builds a
 * category-to-prefab-path map on its first call and caches it. LoadCars must run before the first
 * GetPrefabs, because the cache is never rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Brineria.ResourceSystem;
using BRARIMEX;

namespace Brineria.Game
{
    public class VehicleConfig
    {
        public List<VehicleEntry> vehicles = new List<VehicleEntry>();

        Dictionary<int, string> categoryNames = new Dictionary<int, string>();
        Dictionary<int, List<AssetUri>> categoryPrefabsMap;

        /// <summary>
        /// Linear search over the map with ordinal string equality; returns -1 when no name
        /// matches.
        /// </summary>
        public int GetCategoryByName(string categoryName)
        {
            foreach (var nodes in categoryNames) {
                if (nodes.Value == categoryName) {
                    return nodes.Key;
                }
            }

            return -1;
        }

        public List<AssetUri> GetPrefabs(int category)
        {            
            if (categoryPrefabsMap == null) {
                // Built once from the vehicles present at this moment. For example, a car with
                // categories 1 and 3 adds its prefab path to both lists.
                categoryPrefabsMap = new Dictionary<int, List<AssetUri>>();

                foreach (var vehicle in vehicles) {
                    var categories = vehicle.categories;
                    foreach (var categoryID in categories) {
                        List<AssetUri> prefabs;
                        if (!categoryPrefabsMap.TryGetValue(categoryID, out prefabs)) {
                            prefabs = new List<AssetUri>();
                            categoryPrefabsMap[categoryID] = prefabs;
                        }

                        prefabs.Add(vehicle.GetPrefabPath());
                    }
                }
            }
            
            return categoryPrefabsMap.TryGet(category);
        }

        public void LoadCategories(string data)
        {
            XDocument xml;
            try {
                // Unparsable input returns silently and leaves the previous category names in
                // place, since Clear runs only after a successful parse.
                xml = XDocument.Parse(data);
            } catch {
                return;
            }

            var rootNode = xml.Root;

            categoryNames.Clear();

            foreach (var element in rootNode.Elements(VehicleCategoryEntry.XName)) {
                var temp = VehicleCategoryEntry.Deserialize(element);

                // A duplicate id overwrites the earlier name.
                categoryNames[temp.id] = temp.name;
            }
        }

        public void LoadCars(string data)
        {
            XDocument xml;
            try {
                // As in LoadCategories, a parse failure keeps the current vehicle list untouched.
                xml = XDocument.Parse(data);
            } catch {
                return;
            }

            var rootNode = xml.Root;

            vehicles.Clear();

            // Only direct children of the root named "Car" are read.
            foreach (var element in rootNode.Elements(VehicleEntry.XName)) {
                var temp = VehicleEntry.Deserialize(element);
                vehicles.Add(temp);
            }
        }
    }

    public class VehicleCategoryEntry
    {
        public const string XName = "Category";
        const string 
            idXName = "id"
            , nameXName = "name"
        ;       

        public int id;
        public string name;

        public static VehicleCategoryEntry Deserialize(XElement xml)
        {           
            // The explicit XAttribute int cast throws when the attribute is missing or not an
            // integer. The string cast gives null when the attribute is missing.
            VehicleCategoryEntry instance = new VehicleCategoryEntry {
                id = (int)xml.Attribute(idXName),
                name = (string)xml.Attribute(nameXName),
            };

            return instance;
        }
    }

    public class VehicleEntry : IRequireResources
    {
        public const string XName = "Car";
        const string
            idXName = "id"
            , nameXName = "name"
            , prefabXName = "prefab"
            , categoriesXName = "categories"
        ;
        
        public int id;
        public string name;
        public AssetUri prefab;
        public List<int> categories;

        public readonly AssetUri basePrefabPath = new AssetUri("Vehicles");
        
        public static VehicleEntry Deserialize(XElement xml)
        {
            var entry = new VehicleEntry {
                id = (int)xml.Attribute(idXName),
                name = (string)xml.Attribute(nameXName),
                prefab = AssetUri.Parse((string)xml.Attribute(prefabXName)),
            };

            entry.categories = new List<int>();
            // The attribute is a comma-separated list. Non-numeric entries and values of 0 or
            // below are skipped, so "2,x,0,5" yields [2, 5].
            var categoriesStr = ((string)xml.Attribute(categoriesXName)).Split(',');
            for (int i = 0; i < categoriesStr.Length; i++) {
                int category;
                if (!int.TryParse(categoriesStr[i], out category)) continue;
                
                if (category <= 0) continue;

                entry.categories.Add(category);
            }

            return entry;
        }

        public AssetUri GetPrefabPath()
        {
            // The prefab path is always resolved under the "Vehicles" base URI.
            return basePrefabPath + prefab;
        }

        public void WriteResourceTree(ResourceNode node)
        {
            // Registers this entry as a resource node and records its full prefab path as a
            // resource it needs.
            node.CreateNode(this);
            node.WritePath(GetPrefabPath());

        }
    }
}
