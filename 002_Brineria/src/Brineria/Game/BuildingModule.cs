/*
 * Describes one module slot in a building, holding its name, type and placement values, with flags
 * recording which of offset, rotation and height are overrides. `BuildingEntity.GetOverride`
 * writes a building's own override values into a module through `SetOverride`, which stores the
 * value and sets its flag together. `Copy` and `Clone` duplicate every field, including the linked
 * entity.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game {
    [Serializable]
    public class BuildingModule : ICloneable, ICanCopy<BuildingModule>, ICloneable<BuildingModule> {
        [FlagProperty] public BuidingModuleValue overrides;
        public string name;
        public Vector3 offset = Vector3.zero;
        public Vector3 eulerRotation = Vector3.zero;
        public BuildingModuleType type;
        public float height;

        public BuildingModuleEntity entity;

        public int index;

        //=============================
        // Functions
        //=============================
        object ICloneable.Clone() {
            return Clone();
        }

        /// <summary>
        /// The value must box the matching type, a `Vector3` for offset or rotation and a `float`
        /// for height, or the cast fails. Other value types store nothing and set no flag.
        /// </summary>
        public void SetOverride(BuidingModuleValue valueType, object value) {
            bool dirty = true;
            switch (valueType) {
                case BuidingModuleValue.Offset:
                    offset = (Vector3)value;
                    break;
                case BuidingModuleValue.Rotation:
                    eulerRotation = (Vector3) value;
                    break;
                case BuidingModuleValue.Height:
                    height = (float) value;
                    break;
                default:
                    dirty = false;
                    break;
            }
            if (dirty) {
                overrides = overrides.SetFlags(valueType);
            }
        }

        /// <summary>
        /// Clears only the flag; the stored offset, rotation or height stays as it was. `None` does
        /// nothing, and any other value throws.
        /// </summary>
        public void ClearOverride(BuidingModuleValue valueType) {
            switch (valueType) {
                case BuidingModuleValue.Offset:
                case BuidingModuleValue.Rotation:
                case BuidingModuleValue.Height:
                    overrides = overrides.ClearFlags(valueType);
                    break;
                case BuidingModuleValue.None:
                    return;
                default:
                    throw new ArgumentOutOfRangeException("valueType", valueType.ToString());
            }
        }

        public bool HasOverride(BuidingModuleValue valueType) {
            return overrides.HasFlags(valueType);
        }

        /// <summary>
        /// Example: name "hut" gives "modules/hut".
        /// </summary>
        public string AdjustedName(BuildingEntity entity) {
            return "modules/" + name;
        }

        public void Copy(BuildingModule other)
        {
            this.overrides = other.overrides;
            this.name = other.name;
            this.offset = other.offset;
            this.eulerRotation = other.eulerRotation;
            this.type = other.type;
            this.height = other.height;
            this.index = other.index;
            // The entity is copied as a reference, so both modules then point to the same entity.
            this.entity = other.entity;
        }

        public BuildingModule Clone() {
            return this.CreateCopy(() => new BuildingModule());
        }
    }
}
