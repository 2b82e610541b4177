/*
 * Base for the field-tool flows that serve as the drag listener. Each ray is cast against the 3D
 * UI layer, and the building controls hit go into a pooled buffer for the subclass to process.
 * Complete and ForceComplete both release that buffer and end the FieldToolManager session.
 * Complete leaves the camera free, while ForceComplete leaves it locked.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using Brineria.Game.UI;
using UnityEngine;

namespace Brineria.Game {
    abstract class FlowBase : IToolListener {
        protected FieldToolManager toolManager;
        public abstract void Update(Ray ray);
        protected DynamicArray<UIBuildingControl> buildings;
        /// <summary>
        /// RaycastNonAlloc stops at this many hits, so with a capacity of 8, any ninth or later hit
        /// along the ray is dropped.
        /// </summary>
        protected int hitBufferCapacity = 8;

        protected FlowBase(FieldToolManager toolManager) {
            this.toolManager = toolManager;
        }


        public virtual void Complete() {
            Clear();
            toolManager.Complete();
            UnlockCamera();
        }


        public void ForceComplete() {
            Clear();
            toolManager.ForceComplete();
            LockCamera();
        }



        protected bool FindCollisions(Ray ray) {
            var hits = DynamicArray<RaycastHit>.Lazy.Get();
            hits.Capacity = hitBufferCapacity;
            // Only colliders on the UI_3D layer within maxDistance are hit.
            hits.size = Physics.RaycastNonAlloc(ray, hits.array, toolManager.maxDistance, 1 << (int)GameLayers.UI_3D);
            // With no hits, the previous buildings buffer is kept and false is returned.
            if (hits.Count == 0) {
                DynamicArray<RaycastHit>.Lazy.Return(hits);
                return false;
            }
            Clear();
            buildings = DynamicArray<UIBuildingControl>.Lazy.Get();
            var actorsWithPosition = DynamicArray<UICollectible>.Lazy.Get();
            bool actorFound = false;
            for (int i = 0; i < hits.Count; i++) {
                var hit = hits[i];
                var tr = hit.transform;
                var root = tr.root;
                // The lookup runs on the hit's root object, so a hit on any child of a building
                // counts. Several hits on one building add it more than once.
                var building = root.GetComponentQuick<UIBuildingControl>();
                if (building != null) {
                    buildings.Add(building);
                    actorFound = true;
                }
            }
            DynamicArray<RaycastHit>.Lazy.Return(hits);
            return actorFound;
        }

        /// <summary>
        /// Returns the buffer to its pool and nulls the field, so a second call does nothing.
        /// </summary>
        protected void Clear() {
            if (buildings != null) {
                DynamicArray<UIBuildingControl>.Lazy.Return(buildings);
                buildings = null;
            }
        }

        protected void LockCamera() {
            DragToolManager.Mono.FreeCamera = false;
        }

        protected void UnlockCamera() {
            DragToolManager.Mono.FreeCamera = true;
        }
    }

}
