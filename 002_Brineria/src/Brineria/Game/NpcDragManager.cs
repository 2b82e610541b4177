/*
 * Tracks which decors around a dragged NPC get highlighted and which one the NPC would be dropped
 * onto. On each update, GetNearestDecors collects the interactive decors on buildings near the NPC
 * into a scratch set. It tints each one green or red by whether the NPC can do its job now, and
 * returns the nearest allowed decor within MAX_COLLISION_DISTANCE. UpdateNpc then unhighlights
 * decors that left the area and swaps its two sets, so neither is reallocated. StopDrag looks up
 * the decor once more, gives its job to the NPC as the next behavior, and clears all highlights.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using BRARIMEX;
using UnityEngine;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class NpcDragManager
    {
        protected static NpcDragManager mono;

        public static int GetDefaultHightlightRadius()
        {
            return 4;
        }

        public static int HIGHLIGHT_RADIUS = GetDefaultHightlightRadius();
        public static float MAX_COLLISION_DISTANCE = 5f;
        /// <summary>
        /// Gate checked by InternalHighlightDecor: while it is false, drag and proximity highlights
        /// are skipped, but CleanHighlight still unhighlights.
        /// </summary>
        public bool GlobalHighlightDecors;

        public static AI.Runtime.RuntimeNpc DraggedNpc;
        /// <summary>
        /// Remembers the last decor that was bounced, so Bounce runs once each time the drop target
        /// changes rather than on every update.
        /// </summary>
        protected static Decor bouncedDecor;

        /// <summary>
        /// Lazily created singleton. The constructor reads GridCellManager from the service
        /// locator, so the first access to Mono takes whatever is registered at that moment.
        /// </summary>
        public static NpcDragManager Mono => mono ?? (mono = new NpcDragManager());

        protected GridCellManager gridCellManager;
        protected Jobs.DecorManager decorManager;
        /// <summary>
        /// The two sets swap roles on each UpdateNpc: one holds what is currently highlighted, and
        /// the other is an empty scratch set for the next lookup.
        /// </summary>
        protected HashSet<Decor> oldHighlightedDecors = new HashSet<Decor>();
        public HashSet<Decor> highlightedDecors = new HashSet<Decor>();


        public NpcDragManager()
        {
            gridCellManager = BRARIMEX.ServiceLocation.Services.Get<GridCellManager>();
            decorManager = Jobs.DecorManager.Mono;
        }

        public void UpdateNpc(AI.Runtime.RuntimeNpc runtimeNpc, DecorHighlightMode mode)
        {
            // This set was emptied at the end of the previous UpdateNpc or by StopDrag, and
            // GetNearestDecors fills it with this update's decors.
            var buffer = oldHighlightedDecors;

            // get nearest decor
            var decor = GetNearestDecors(runtimeNpc, buffer, mode); // also register decors
            if (mode == DecorHighlightMode.Drag)
            {
                if (decor != null)
                {
                    // The drop target gets JobAllowed, which replaces the DropAllowed tint it may
                    // have received inside GetNearestDecors.
                    InternalHighlightDecor(decor, NpcDragManager.HighlightType.JobAllowed, mode);
                    if (decor != bouncedDecor)
                    {
                        decor.Bounce();
                        bouncedDecor = decor;
                    }
                }
                else
                    bouncedDecor = null;
            }

            // remove common ones
            highlightedDecors.ExceptWith(buffer);

            // deregister remaining
            CleanHighlight(highlightedDecors);

            //  new list of highlighted
            oldHighlightedDecors = highlightedDecors;
            // After the swap, highlightedDecors holds this update's decors, and the stale set,
            // already unhighlighted, is emptied for reuse as the next scratch buffer.
            highlightedDecors = buffer;
            oldHighlightedDecors.Clear();
        }

        public void StopDrag(AI.Runtime.RuntimeNpc runtimeNpc, bool assignJob = true)
        {
            if (assignJob && runtimeNpc != null)
            {
                // Reuses the scratch set. Mode None means the lookup highlights nothing.
                var buffer = oldHighlightedDecors;
                buffer.Clear();
                var decor = GetNearestDecors(runtimeNpc, buffer, DecorHighlightMode.None);

                var playerJob = decor != null ? decorManager.GetJob(decor, runtimeNpc, false) : null;
                // If no decor is in reach or it has no job, the next behavior is set to null.
                runtimeNpc.BehaviorController.SetNextBehavior(playerJob != null ? new JobBehaviorDescription(playerJob, JobInitiator.Player) : null);
            }
            bouncedDecor = null;

            CleanHighlight(highlightedDecors);
            highlightedDecors.Clear();
            oldHighlightedDecors.Clear();
        }

        public Decor GetNearestDecors(AI.Runtime.RuntimeNpc runtimeNpc, HashSet<Decor> buffer, DecorHighlightMode mode)
        {
            var includeBuffer = mode != DecorHighlightMode.None;
            var position = runtimeNpc.GameObject.transform.position;
            // With radius 4 and the NPC in cell (10,10), offsets run from -4 to 3, so columns and
            // rows 6 through 13 are scanned: 64 cells. The hash set keeps a building that covers
            // several cells from being counted twice.
            var posGridCell = CityBuilder.Grid.GridCell.FromPosition(position);
            var cells = gridCellManager.confirmedBuildings;
            var buildingBuffer = BRARIMEX.Collections.HashSetPool<IPlacingBuilding>.Lazy.Get();
            for (var i = -HIGHLIGHT_RADIUS; i < HIGHLIGHT_RADIUS; i++)
            {
                for (var j = -HIGHLIGHT_RADIUS; j < HIGHLIGHT_RADIUS; j++)
                {
                    var cell = CityBuilder.Grid.GridCell.Get(posGridCell.X + i, posGridCell.Y + j);
                    IPlacingBuilding building;
                    if (!cells.TryGetValue(cell, out building))
                        continue;
                    buildingBuffer.Add(building);
                }
            }

            Decor nearestDecor = null;
            var nearestDist = float.MaxValue;
            // Pooled buffer for interaction search results, returned at the end of the method.
            var intBuffer = DynamicArray<ModelSearchResult>.Lazy.Get();
            var filter = DecorEntityFilter.Lazy;
            // The filter is a shared instance, so its flags are set again on every call.
            filter.interactionFlags = InteractionFlags.OnDecor | InteractionFlags.WithInteraction;
            foreach (var building in buildingBuffer)
            {
                if (building == null)
                    continue;
                for (var moduleIndex = 0; moduleIndex < building.PlacingWrapper.complexBuilding.modules.Count; moduleIndex++)
                {
                    var module = building.PlacingWrapper.complexBuilding.modules[moduleIndex];
                    for (var i = 0; i < module.decors.Count; i++)
                    {
                        var decor = module.decors[i];

                        DecorTools.Mono.GetModelInteractions(filter, decor.DecorEntity, intBuffer);
                        // Only decors with at least one interaction matching OnDecor and
                        // WithInteraction take part.
                        if (intBuffer.Count < 1)
                            continue;

                        // Only the count was needed, so the results go back to the pool right
                        // away.
                        ModelSearchResult.Lazy.ReturnManyNotNull(intBuffer);
                        intBuffer.Clear();

                        var closest = decor.GetClosestPoint(position);
                        var dist = Vector3.Distance(closest, position);

                        var canExecute = decorManager.CanExecuteJobNow(decor, runtimeNpc);

                        if (includeBuffer)
                            InternalHighlightDecor(decor, canExecute ? HighlightType.DropAllowed : HighlightType.DropDisallowed, mode);

                        // Every interactive decor is recorded, including disallowed ones, so
                        // UpdateNpc can later clear its highlight.
                        buffer.Add(decor);

                        if (!canExecute)
                            continue;

                        // Example: allowed decors at 3 and 4.5 give the one at 3. A lone allowed
                        // decor at 6 gives null. On equal distances the first one found stays,
                        // because the test is strictly less.
                        if (dist < MAX_COLLISION_DISTANCE && dist < nearestDist)
                        {
                            nearestDecor = decor;
                            nearestDist = dist;
                        }
                    }
                }
            }

            DynamicArray<ModelSearchResult>.Lazy.Return(intBuffer);
            BRARIMEX.Collections.HashSetPool<IPlacingBuilding>.Lazy.Return(buildingBuffer);
            return nearestDecor;
        }

        private void InternalHighlightDecor(Decor decor, NpcDragManager.HighlightType value, DecorHighlightMode mode)
        {
            if (GlobalHighlightDecors)
                HighlightDecor(decor, value, mode);
        }

        public void HighlightDecor(Decor decor, NpcDragManager.HighlightType value, DecorHighlightMode mode)
        {
            // Focus is passed as true in every mode except None.
            var focus = mode != DecorHighlightMode.None;
            switch (value)
            {
                case HighlightType.None:
                    decor.Highlight(false);
                    break;
                case NpcDragManager.HighlightType.DropAllowed:
                    decor.Highlight(true, BRARIMEX.Palette.A(Color.green, 0.6f), focus, 0.5f);
                    break;
                case HighlightType.DropDisallowed:
                    decor.Highlight(true, BRARIMEX.Palette.A(Color.red, 0.3f), focus, 0.5f);
                    break;
                case HighlightType.JobAllowed:
                    // Same tint and alpha as DropAllowed; only the last argument differs.
                    decor.Highlight(true, BRARIMEX.Palette.A(Color.green, 0.6f), focus, 1.5f);
                    break;
                default:
                    // Thrown for any value cast outside the four declared members.
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }

        public void CleanHighlight(HashSet<Decor> decors)
        {
            foreach (var decor in decors)
            {
                // Mode None means focus is passed as false while unhighlighting.
                HighlightDecor(decor, NpcDragManager.HighlightType.None, DecorHighlightMode.None);
            }
        }

        public enum DecorHighlightMode
        {
            None,
            Drag,
            Focus
        }

        public enum HighlightType
        {
            None,
            DropAllowed,
            DropDisallowed,
            JobAllowed
        }
    }
}
