/*
 * Describes a module's data as loaded into `GameData.BuildingModules`, holding its name, optional
 * child part, placement and a lazily created list of points. `FullPath` joins and splits the name
 * and child, and `BuildingEntity` matches modules by it. The lookups scan the points list in order
 * and return the first match or null.
 */
using System;
using System.Collections.Generic;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game {
    public class BuildingModuleEntity : IRequireResources, IHaveID {
        protected List<ModulePointEntity> points;

        public string name;
        // module child ("ex: modulename.childname")
        public string child;
        public BuildingModuleType type;
        public float height;
        public Vector3 position;
        public Vector3 rotation;
        

        public int ID { get; set; }
        // module index in group
        public int index;
        
        public string FullPath {
            // Example: name "roof" and child "left" give "roof.left"; an empty child gives just
            // "roof".
            get { return this.child.IsNullOrEmpty () ? name : string.Concat (name, ".", child); }
            set {
                // "roof.left" sets name "roof" and child "left"; "a.b.c" keeps only "a" and "b";
                // null sets both to empty strings.
                var parts = value != null ? value.Split ('.') : new string[0];
                name = parts.Length > 0 ? parts[0] : string.Empty;
                child = parts.Length > 1 ? parts[1] : string.Empty;
            }
        }

        public List<ModulePointEntity> Points {
            // Created empty on first read, so callers always get a list and points can be added to
            // it directly.
            get { return points ?? (points = new List<ModulePointEntity>()); }
            set { points = value; }
        }

        public AssetUri GetPrefabPath()
        {
            return new AssetUri("modules", name);
        }

        /// <summary>
        /// Adds a node for this module holding its prefab path ("modules", name).
        /// </summary>
        public void WriteResourceTree(ResourceNode node)
        {
            node = node.CreateNode(this);
            node.WritePath(GetPrefabPath());
        }

        public ModulePointEntity GetPoint(string pointName) {
            List<ModulePointEntity> points = Points;
            for (int i = 0, iMax = points.Count; i < iMax; i++) {
                ModulePointEntity point = points[i];
                // Point names are compared without regard to case; the first match wins.
                if (string.Equals(point.name, pointName, StringComparison.OrdinalIgnoreCase)) {
                    return point;
                }
            }
            return null;
        }

        public ModulePointEntity GetDecorPoint(string pointName) {
            List<ModulePointEntity> points = Points;
            for (int i = 0, iMax = points.Count; i < iMax; i++) {
                ModulePointEntity point = points[i];
                // Non-decor points are skipped, so a decor point is found even when a non-decor
                // point with the same name comes before it.
                if (!point.IsDecor)
                    continue;
                if (string.Equals(point.name, pointName, StringComparison.OrdinalIgnoreCase)) {
                    return point;
                }
            }
            return null;
        }

        public ModulePointEntity GetPoint(int pointId) {
            List<ModulePointEntity> points = Points;
            for (int i = 0, iMax = points.Count; i < iMax; i++) {
                ModulePointEntity point = points[i];
                if (point.ID == pointId) {
                    return point;
                }
            }
            return null;
        }

        /// <summary>
        /// Appends to the buffer without clearing it first, skipping null entries.
        /// </summary>
        public void GetPoints(ModulePointType pointType, DynamicArray<ModulePointEntity> buffer) {
            List<ModulePointEntity> points = Points;
            for (int i = 0; i < points.Count; i++) {
                ModulePointEntity point = points[i];
                if (point != null && point.type == pointType) {
                    buffer.Add(point);
                }
            }
        }

        public override string ToString() {
            return string.Format("BuildingModuleEntity {0}:{1} type:{2}", ID, FullPath, type);
        }
    }
}
