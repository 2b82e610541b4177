/*
 * Runtime view of one pooled building module, which keeps its colliders, animation players, spawn
 * points, waypoints and three kinds of decor. OnAcquire and OnReturn bring a reused instance back
 * to a neutral state: null colliders are dropped, listeners and animations are stopped,
 * state-named child objects are reset, and spawn points are unregistered. The point helpers find
 * or create the transforms that decors attach to. ActivateChildren shows or hides children by name
 * prefix with a short alpha fade, and ResetChildren builds on it.
 */
using System;
using System.Collections.Generic;
using Brineria.UI.uGUI;
using MonobehaviorExtensions;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game
{
    using Waypoints;

    /// <summary>
    /// Pooled instance that pairs module data with its scene objects.
    /// </summary>
    public class RuntimeBuildingModule : RuntimeObject
    {
        public BuildingModule module;
        public BuildingEntity buildingEntity;

        /// <summary>
        /// Pruned of null entries each time the instance is acquired.
        /// </summary>
        public List<Collider> colliders = new List<Collider>();

        public List<BuildingAnimationPlayer> buildingAnimationPlayers;

        public List<ISpawnPoint> spawnPoints;

        public List<Waypoint> waypoints;

        /// <summary>
        /// Decor lists for the three point kinds; each Get*Decor method looks up only its own list.
        /// </summary>
        public List<Decor> decors = new List<Decor>();
        public List<Decor> contractDecors = new List<Decor>();
        public List<Decor> extraDecors = new List<Decor>();

        /// <summary>
        /// -1 until a loader assigns it; DoLoad copies it from the saved layout slot.
        /// </summary>
        protected int indexID = -1;

        public int IndexID
        {
            get { return this.indexID; }
            set { this.indexID = value; }
        }

        public void SetDecorPointsActive(bool value)
        {
            if (this.decors == null)
            {
                return;
            }

            for (int i = 0, j = this.decors.Count; i < j; ++i)
            {
            }
        }

        /// <summary>
        /// True as soon as any regular decor reports activity; a null list or a list with no active
        /// decor gives false.
        /// </summary>
        public bool HasActivity
        {
            get
            {
                if (this.decors == null)
                {
                    return false;
                }

                for (int i = 0, j = this.decors.Count; i < j; ++i)
                {
                    if (this.decors[i].HasActivity)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        #region RuntimeObject Members

        /// <summary>
        /// Prepares a recycled instance for reuse before it is handed out again.
        /// </summary>
        public override void OnAcquire()
        {
            base.OnAcquire();

            // Resets alpha only when construction alpha is enabled and the GameObject still
            // exists.
            if (AlphaComponent.ConstructionAlpha && this.GameObject)
            {
                AlphaComponent.Require(this.GameObject).Reset();
            }

            // Builds a new list so that destroyed colliders (null) are dropped. The surviving
            // colliders get their event listeners cleared, so handlers from the previous user do
            // not fire.
            List<Collider> temp = new List<Collider>();

            for (int i = 0, j = this.colliders.Count; i < j; i++)
            {
                Collider gocol = this.colliders[i];

                if (gocol == null)
                {
                    continue;
                }

                gocol.TryGetComponent<uGUIEventListener>().TryClearEvents();

                temp.Add(gocol);
            }

            this.colliders = temp;

            var animPlayers = this.buildingAnimationPlayers;

            for (int i = 0; i < animPlayers.Count; ++i)
            {
                var player = animPlayers[i];
                player.StopAll();
            }

            this.ResetChildren();

            // ResetChildren has just faded in the contract_off children, so this call starts
            // hiding them again, and the instance is handed out with them hidden.
            this.ActivateChildren("contract_off", false);
        }

        /// <summary>
        /// Cleans up before the instance goes back to the pool. Spawn points are unregistered from
        /// the manager and cleared so that none stay registered for a pooled object.
        /// </summary>
        public override void OnReturn()
        {
            base.OnReturn();

            this.ResetChildren();

            if (!this.spawnPoints.IsNullOrEmpty())
            {
                foreach (var spawnPoint in this.spawnPoints)
                {
                    SpawnPointManager.Mono.Unregister(spawnPoint);
                    spawnPoint.Clear();
                }
            }
        }

        #endregion

        #region Point

        /// <summary>
        /// Searches the module's hierarchy for a transform named after the point.
        /// </summary>
        public bool HasPointHolder(ModulePointEntity point)
        {
            return this.GameObject.transform.GetByName(point.name, true) != null;
        }

        /// <summary>
        /// Reuses a holder with the point's name if one exists and overwrites its local position
        /// and rotation. Otherwise it creates one under a "child" transform when that exists, else
        /// directly under the module root.
        /// </summary>
        public GameObject GetOrCreatePointHolder(ModulePointEntity point)
        {
            var holder = this.GameObject.transform.GetByName(point.name, true);

            if (holder == null)
            {
                holder = new GameObject(point.name).transform;
                holder.ChildTo(this.GameObject.transform.GetByName("child", false) ?? this.GameObject.transform, point.position, point.rotation);
            }
            else
            {
                holder.localPosition = point.position;
                holder.localEulerAngles = point.rotation;
            }

            return holder.gameObject;
        }

        #endregion

        #region Decor

        /// <summary>
        /// Returns null when the point is null, is not a decor point, or no decor in the list is
        /// bound to that exact point entity.
        /// </summary>
        public Decor GetDecor(ModulePointEntity point)
        {
            if (point == null)
            {
                return null;
            }

            if (!point.IsDecor)
            {
                return null;
            }

            for (int i = 0; i < decors.Count; ++i)
            {
                var d = decors[i];

                // Compared by reference, so an equal-looking point from another module does not
                // match.
                if (d.PointEntity == point)
                {
                    return d;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the other two lookups, this one tolerates a null list and null entries.
        /// </summary>
        public Decor GetContractDecor(ModulePointEntity point)
        {
            if (point == null)
            {
                return null;
            }

            if (contractDecors == null)
            {
                return null;
            }

            if (!point.IsContractDecor)
            {
                return null;
            }

            for (int i = 0; i < contractDecors.Count; ++i)
            {
                var d = contractDecors[i];

                if (d == null)
                {
                    continue;
                }

                if (d.PointEntity == point)
                {
                    return d;
                }
            }

            return null;
        }

        public Decor GetExtraDecor(ModulePointEntity point)
        {
            if (point == null)
            {
                return null;
            }

            if (!point.IsExtraDecor)
            {
                return null;
            }

            for (int i = 0; i < extraDecors.Count; ++i)
            {
                var d = extraDecors[i];

                if (d.PointEntity == point)
                {
                    return d;
                }
            }

            return null;
        }

        #endregion

        #region Children

        /// <summary>
        /// Walks the hierarchy level by level down to depth Eight, and returns true if at least one
        /// child matched.
        /// </summary>
        public bool ActivateChildren(string name, bool active)
        {
            bool result = false;

            var traversal = new TransformLevelByLevel(this.GameObject.transform, TraverseDepth.Eight).GetEnumerator();

            while (traversal.MoveNext())
            {
                var child = traversal.Current;

                // Prefix match, so "contract_on" also catches children such as "contract_on_2".
                if (!child.name.StartsWith(name))
                {
                    continue;
                }

                result = true;

                // Showing activates the object first and then fades it from 0 to 1 over 0.3
                // seconds.
                if (active)
                {
                    child.gameObject.SetActive(true);
                    AlphaComponent.Fade(child.gameObject, 0f, 1f, 0.3f, null, false);
                }
                else
                {
                    // Hiding fades to 0 over 0.3 seconds and deactivates the object only in the
                    // completion callback, so the fade stays visible.
                    AlphaComponent.Begin(child.gameObject, 0f, 0.3f, () => { child.gameObject.SetActive(false); }, false);
                }

                traversal.Leave();
            }

            return result;
        }

        /// <summary>
        /// Neutral visual state: only the contract_off children are shown, and the contract, remove
        /// and tap markers are hidden.
        /// </summary>
        public void ResetChildren()
        {
            this.ActivateChildren("contract_on", false);
            this.ActivateChildren("contract_finish", false);
            this.ActivateChildren("contract_off", true);
            this.ActivateChildren("remove_on", false);
            this.ActivateChildren("tap_on", false);
        }

        #endregion

        #region Animation

        /// <summary>
        /// Forwards the state to every animation player on the module.
        /// </summary>
        public void PlayBuildingAnimation(BuildingAnimationState state)
        {
            for (int i = 0; i < this.buildingAnimationPlayers.Count; i++)
            {
                var player = this.buildingAnimationPlayers[i];
                player.Play(state);
            }
        }

        public void StopBuildingAnimation()
        {
            for (int i = 0; i < this.buildingAnimationPlayers.Count; ++i)
            {
                var player = this.buildingAnimationPlayers[i];

                player.StopAll();
            }
        }

        #endregion
    }
}
