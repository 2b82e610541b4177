/*
 * Describes one point on a building module: its type, transform, tags, waypoint links and a
 * reference ID whose meaning depends on the type. It also defines two comparers that order runtime
 * building modules. Interaction and DecorEntity both resolve refId lazily through GameData and
 * cache the result, and their setters rewrite refId. Copy fills this point from another, giving it
 * new lists and cloned tags, and Clone delegates to CreateCopy.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using Brineria.Game.Config;
using Brineria.Game.Waypoints;
using UnityEngine;
using BRARIMEX.Data;
using BRARIMEX;
using Brineria.Data;

namespace Brineria.Game {

    public class ModulePointEntity : ICloneable, IObjectWithTags, ICloneable<ModulePointEntity>, ICanCopy<ModulePointEntity> {
        public int ID;
        public string name;
        public int group;
        /// <summary>
        /// This single field is shared by interaction and decor, so setting one overwrites the
        /// other's ID; 0 means none.
        /// </summary>
        public int refId;
        public ModulePointType type;
        public BuildingModuleEntity ModuleEntity;
        public Vector3 position;
        public Vector3 rotation;
        public ObjectWithTags tags;
        protected InteractionEntity interaction;
        public List<string> adjacent;
        public int layer;
        public WaypointType waypointType;
        public List<string> restWaypoints;

        object ICloneable.Clone() {
            return Clone();
        }

        /// <summary>
        /// Null tags count as empty here, giving 0 and false, while the subset and overlap checks
        /// hand null tags to TagUtility as they are.
        /// </summary>
        int IObjectWithTags.Count {
            get {
                return tags != null ? tags.Count : 0;
            }
        }

        bool IObjectWithTags.Contains(Tag value) {
            return tags != null && tags.Contains(value);
        }

        bool IObjectWithTags.IsSubsetOf(IObjectWithTags other) {
            return TagUtility.IsSubsetOf(tags, other);
        }

        bool IObjectWithTags.Overlaps(IObjectWithTags other) {
            return TagUtility.Overlaps(tags, other);
        }

        public bool IsDecor {
            get { return type == ModulePointType.Decor; }
        }

        public bool IsWaypoint {
            get { return type == ModulePointType.Waypoint; }
        }

        public bool IsContractDecor {
            get { return type == ModulePointType.ContractDecor; }
        }

        public bool IsExtraDecor {
            get { return type == ModulePointType.ExtraDecor; }
        }

        public bool IsPet {
            get { return type == ModulePointType.Pet; }
        }

        public WaypointsLayerCode WaypointLayer {
            get { return (WaypointsLayerCode)layer; }
        }

        public bool HasInteraction {
            get {
                return Interaction != null;
            }
        }


        public InteractionEntity Interaction {
            // Only waypoints resolve an interaction, and a refId of 0 or less gives null. A null
            // lookup result is not cached, so it is looked up again on the next read.
            get { return IsWaypoint ? (interaction ?? (interaction = (refId > 0 ? GameData.Interactions.GetValue(refId) : null))) : null; }
            set {
                interaction = value;
                // The setter stores any value, but the getter still returns null for points that
                // are not waypoints.
                refId = value != null ? value.ID : 0;
            }
        }

        protected DecorEntity decorEntity = null;

        public DecorEntity DecorEntity {
            // Unlike Interaction, a cached decor is returned even if the type later stops being a
            // decor type.
            get { return decorEntity ?? (decorEntity = HasDecorView && refId > 0 ? GameData.Decors.GetValue(refId) : null); }
            set {
                decorEntity = value;
                refId = value != null ? value.ID : 0;
            }
        }

        public bool HasDecorView { get { return IsDecor || IsContractDecor || IsExtraDecor; } }

        public ModulePointEntity(BuildingModuleEntity entity) {
            ModuleEntity = entity;
        }

        public ModulePointEntity() {
        }

        public ModulePointEntity Clone() {
            return this.CreateCopy();
        }

        /// <summary>
        /// ModuleEntity, layer and waypointType are left unchanged.
        /// </summary>
        public void Copy(ModulePointEntity other) {
            ID = other.ID;
            position = other.position;
            rotation = other.rotation;
            // The lists and tags are new objects, so editing the copy leaves the source's
            // untouched; the interaction and decor objects are shared.
            adjacent = other.adjacent != null ? new List<string>(other.adjacent) : null;
            group = other.group;
            name = other.name;
            interaction = other.interaction;
            decorEntity = other.decorEntity;
            type = other.type;
            refId = other.refId;
            restWaypoints = other.restWaypoints != null ? new List<string>(other.restWaypoints) : null;
            tags = other.tags != null ? other.tags.Clone() : null;
        }

        public override string ToString() {
            return string.Format("Point:{0} {1} on {2} type:{3} refId:{4}", ID, name, ModuleEntity, type.ToString(), refId);
        }
    }

    /// <summary>
    /// Puts modules whose GameObject is missing or destroyed first, Ground before other types and
    /// Roof last. Two Module entries compare by index. For example, Roof against Ground gives 1,
    /// and two Grounds give 0.
    /// </summary>
    public class NewRuntimeBuildingModuleYPosComparer : IComparer<RuntimeBuildingModule> {
        public static readonly NewRuntimeBuildingModuleYPosComparer Default = new NewRuntimeBuildingModuleYPosComparer();
        public int Compare(RuntimeBuildingModule x, RuntimeBuildingModule y) {
            if (!x.GameObject && !y.GameObject)
                return 0;
            if (!x.GameObject)
                return -1;
            if (!y.GameObject)
                return 1;

            if (x.module.type == y.module.type && (x.module.type == BuildingModuleType.Roof || x.module.type == BuildingModuleType.Ground)) return 0;
            if (x.module.type == BuildingModuleType.Roof) return 1;
            if (y.module.type == BuildingModuleType.Roof) return -1;
            if (x.module.type == BuildingModuleType.Ground) return -1;
            if (y.module.type == BuildingModuleType.Ground) return 1;
            if (x.module.type == BuildingModuleType.Module && y.module.type == BuildingModuleType.Module)
                return x.module.index.CompareTo(y.module.index);
            // Other mixed pairs compare by world height, and heights within 0.001 of each other
            // count as equal.
            if (Math.Abs(x.GameObject.transform.position.y - y.GameObject.transform.position.y) < 0.001f)
                return 0;
            return x.GameObject.transform.position.y > y.GameObject.transform.position.y ? 1 : -1;
        }
    }

    public class IndexRuntimeBuildingModuleComparer : IComparer<RuntimeBuildingModule> {
        public static readonly IndexRuntimeBuildingModuleComparer Default = new IndexRuntimeBuildingModuleComparer();
        /// <summary>
        /// Sorts ascending by IndexID alone.
        /// </summary>
        public int Compare(RuntimeBuildingModule x, RuntimeBuildingModule y) {
            return x.IndexID.CompareTo(y.IndexID);
        }
    }

}
