/*
 * Drives a pedestrian NPC that roams the waypoint graph. Wander picks a start waypoint,
 * NextRandomWaypoint filters its neighbours and picks one, and the engine gets a path node whose
 * arrival callback, ArrivedToWaypoint, records the step in a five-entry trail. The arrival then
 * starts a job, pauses to look around or get angry, or calls Wander again. The
 * travelingToNextWaypoint and IsBusy flags stop Wander from queuing a second node while one is
 * pending or a pause is running. When wandersAround is set, movement stays within
 * maxDistanceFromBuilding of that building, and the NPC teleports to a nearby road when no
 * neighbour qualifies. Two NPCs meeting in a trigger can pair up to talk, and FakeJob stages a
 * professional job offer through a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Data;
using Brineria.Game.Config;
using Brineria.Game.Jobs;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.AI {
    public partial class NPCWandererBehaviour : NPCHumanoid {
        /// <summary>
        /// Default travelMask: the waypoint types a wanderer may step onto unless the inspector
        /// sets another mask.
        /// </summary>
        public const WaypointType WalkableMask = WaypointType.Entrance | WaypointType.Exit | WaypointType.Path | WaypointType.Spawn | WaypointType.Portal | WaypointType.ModuleExit | WaypointType.ModuleEntrance;
        private const float BoundMovementInterval = 5f;

        public bool AllowActions = true;
        /// <summary>
        /// Chance, checked on each arrival through CanLookOut, that the NPC stops to look around;
        /// lookOutTimeout must also have passed.
        /// </summary>
        [Range(0f, 1f)]
        public float lookAroundChance = 0.001f;
        public bool DoActionByPlayerWill { get; set; }
        /// <summary>
        /// Set while a path node queued by Wander is pending, and cleared on arrival or Reset;
        /// Wander returns early while it is true.
        /// </summary>
        public bool travelingToNextWaypoint = false;
        /// <summary>
        /// Neighbours whose type shares no flag with this mask are skipped; a mask of zero turns
        /// the check off.
        /// </summary>
        [SerializeField, EnumFlags]
        public WaypointType travelMask = WalkableMask;
        /// <summary>
        /// Neighbours whose type shares any flag with this mask are skipped; zero means nothing is
        /// prohibited.
        /// </summary>
        [EnumFlags, SerializeField]
        public WaypointType prohibitedMask;
        /// <summary>
        /// One-shot flag: CanDoActionNow returns true on it without checking canDoInteraction. A
        /// refusal by the 20-second cooldown leaves it set; the other refusals clear it, and so
        /// does using it.
        /// </summary>
        public bool forceDoAction = false;
        /// <summary>
        /// Most recent waypoints reached, oldest first, capped at five by TrailAdd.
        /// GetRandomWaypoint avoids them, and NextRandomWaypoint reads the last entries to decide
        /// about portals.
        /// </summary>
        public List<Waypoints.Waypoint> trail = new List<Waypoints.Waypoint>();

        /// <summary>
        /// Time.time before which CanLookOut stays false; LookOut sets it to a point past the end
        /// of its own pause.
        /// </summary>
        protected float lookOutTimeout;
        public uGUICreatureWorkExecution workExecutionWidget;
        private UnityEngine.Transform iconAttachTransform;
        private NPCWandererBehaviour talkingTo;
        /// <summary>
        /// When set, wandering is limited to waypoints within maxDistanceFromBuilding of this
        /// building's centre point, and travelsOnlyRoads takes effect.
        /// </summary>
        public IPlacingBuilding wandersAround = null;
        public float maxDistanceFromBuilding = 90;
        public bool travelsOnlyRoads = false;

        /// <summary>
        /// Used when the manager returns no adjacency list, so the filters below run on an empty
        /// list instead of null.
        /// </summary>
        private static readonly List<Waypoints.Waypoint> EmptyWaypointList = new List<Waypoints.Waypoint>(0);

        /// <summary>
        /// Appends wp and drops the oldest entries until five remain, so the trail is a sliding
        /// window over the last five arrivals.
        /// </summary>
        public void TrailAdd(Waypoints.Waypoint wp) {
            trail.Add(wp);
            while (trail.Count > 5) {
                trail.RemoveAt(0);
            }
        }

        private void TrailClear() {
            trail.Clear();
        }

        public NPCWandererBehaviour() {
            forceDoAction = false;
        }
        /// <summary>
        /// Stays true from Talk until Reset clears talkingTo; the delayed callback in Talk does not
        /// clear it.
        /// </summary>
        public bool IsTalking {
            get {
                return talkingTo != null;
            }
        }

        /// <summary>
        /// Pairing is allowed only for an NPC that is wandering and not despawning, teleporting or
        /// crossing a road, and whose view.Alpha is false.
        /// </summary>
        public bool CanTalk {
            get {
                return IsDespawning == false &&
                    RuntimeNpc.IsWandering() &&
                    Engine.isTeleporting == false &&
                    Engine.isCrossingRoad == false &&
                    view.Alpha == false;
            }
        }

        /// <summary>
        /// True on roughly one call in a thousand; each evaluation draws a new random number.
        /// </summary>
        private bool CanAngry { get { return UnityEngine.Random.Range(0.0f, 1.0f) <= 0.001f; } }

        private bool CanLookOut { get { return UnityEngine.Random.value <= lookAroundChance && Time.time >= lookOutTimeout; } }

        protected override void OnDestroy() {
            base.OnDestroy();

            DestroyWorkExecutionWidget(true);
        }

        void OnTriggerEnter(UnityEngine.Collider other) {
            if (CanTalk == false) {
                return;
            }

            if (other.CompareTag("Pedestrian") == false) {
                return;
            }

            // Integer Random.Range excludes the upper bound, so only a draw of 0 passes: one
            // trigger in five.
            if (UnityEngine.Random.Range(0, 5) != 0) {
                return;
            }

            float distance = UnityEngine.Vector3.Distance(transform.position, other.transform.position);
            // Pairs already closer than 1.5 units do not start a conversation.
            if (distance < 1.5f) {
                return;
            }

            NPCWandererBehaviour another = other.GetComponent<NPCWandererBehaviour>();
            if (another == null) {
                return;
            }
            if (another.CanTalk == false) {
                return;
            }

            // Each side calls Talk with the other, so both stop, face each other and point
            // talkingTo at their partner.
            Talk(another);
            another.Talk(this);
        }

        /// <summary>
        /// Stops the NPC, marks it busy in the Talk activity and suspends head tracking. Once
        /// PromiseHelpers.Delay(10) resolves, tracking returns to its earlier setting and the NPC
        /// goes back to its default wandering behaviour. The view check skips this restore if the
        /// view is gone by then.
        /// </summary>
        public void Talk(NPCWandererBehaviour to) {
            talkingTo = to;
            Engine.Stop();
            Engine.LookAt(to.transform);
            this.Activity = Activity.Talk;
            IsBusy = true;

            // Captured so the delayed callback restores the previous tracking state instead of
            // forcing it on.
            bool couldTrack = view.headTracker.trackEnabled;
            view.headTracker.trackEnabled = false;

            Promises.PromiseHelpers.Delay(10).Done(delegate {
                if (view == null) {
                    return;
                }

                view.headTracker.trackEnabled = couldTrack;

                RuntimeNpc.SetDefaultWandering();
                RuntimeNpc.BehaviorController.ApplyNextBehavior();
            });
        }

        /// <summary>
        /// Ends a conversation from either side. talkingTo is nulled before the partner is reset,
        /// so the recursion stops after one hop: A resets B, B finds A.talkingTo already null, and
        /// B does not reset A again.
        /// </summary>
        public override void Reset() {
            base.Reset();
            if (talkingTo != null) {
                NPCWandererBehaviour otherBehaviour = talkingTo;
                talkingTo = null;

                if (otherBehaviour.talkingTo == this) {
                    otherBehaviour.Reset();
                }
            }
            travelingToNextWaypoint = false;
        }

        /// <summary>
        /// Stages a job offer. For each staff profession it collects decor interactions within 1000
        /// units that the profession satisfies, keeping only decor with more than one state. It
        /// then picks a random profession and a random result, switches the decor to the required
        /// state, finds the matching waypoint and job, queues a FakeFlowBehaviorDescription and
        /// opens a dialog. Returns false when no candidate, waypoint or job is found.
        /// </summary>
        public bool FakeJob() {
            var profs = GameService.ActivePlayer.Staff.Profs;
            var profModels = new List<KeyValue<PlayerProf, IList<RuntimeSearchResult>>>();

            // Pooled buffer reused for every profession: it is cleared after each non-empty search
            // and returned to the pool after the loop.
            var saveSearches = DynamicArray<SaveSearchResult>.Lazy.Get();
            var searchFilter = SaveSearchFilter.Lazy;
            searchFilter.interactionFlags = InteractionFlags.OnDecor | InteractionFlags.WithInteraction;
            searchFilter.buildingFilter = DecorTools.SatisfyDistance(RuntimeNpc.GameObject.transform.position, 1000.0f);
            searchFilter.stateFilter = entity => entity.index > 0;
            for (int i = 0; i < profs.Count; i++) {
                PlayerProf prof = profs[i];

                // Only the waypoint filter changes per profession; the interaction, distance and
                // state filters set above apply to every search.
                searchFilter.waypointFilter = DecorTools.SatisfyProf(prof.Entity);
                DecorTools.Mono.FindSaveInteractions(searchFilter, saveSearches);
                if (saveSearches.Count <= 0) {
                    continue;
                }

                IList<RuntimeSearchResult> searchResults = new List<RuntimeSearchResult>();
                DecorTools.Mono.FillRuntimeData(saveSearches, searchResults);

                searchResults = searchResults.Where(x => x.decor.DecorEntity.states.Count > 1).ToList();
                // After filtering only decor's with more than 1 state are left
                if (searchResults.Count > 0) {
                    profModels.Add(new KeyValue<PlayerProf, IList<RuntimeSearchResult>>(prof, searchResults));
                }
                saveSearches.Clear();
            }
            DynamicArray<SaveSearchResult>.Lazy.Return(saveSearches);

            if (profModels.Count == 0) {
                return false;
            }

            KeyValue<PlayerProf, IList<RuntimeSearchResult>> randomKV = profModels.GetRandom();
            PlayerProf chosenProf = randomKV.key;
            RuntimeSearchResult decorSearch = randomKV.value.GetRandom();
            Decor decor = decorSearch.decor;

            // The state switch happens before the waypoint and job lookups, so it stays applied
            // even if one of them leads to a false return below.
            decor.SwitchState(decorSearch.requiredDecorState.Value, false);
            // The waypoint is matched by the entity recorded in the search result, among the
            // decor's waypoints after the state change.
            Waypoints.Waypoint waypoint = decor.currentWaypoints.FirstOrDefault(delegate (Waypoints.Waypoint it) {
                return it.Entity == decorSearch.waypointEntity;
            });
            Runtime.RuntimeProfessional runtimeProfessional = Managers.NpcManager.Mono.GetProfessional(chosenProf);
            if (waypoint == null) {
                return false;
            }
            RuntimeJob job = DecorManager.Mono.GetJob(waypoint, runtimeProfessional, true);
            if (job == null) {
                return false;
            }
            if (chosenProf != null) {
                var flow = new FakeFlowBehaviorDescription();
                RuntimeNpc.BehaviorController.SetNextBehavior(flow);
                NpcDialog npcDialog = new NpcDialog(RuntimeNpc);
                string jobInfo = uGUIProfContextWindow.GetJobInfoText(decorSearch.building.PlayerBuilding, uGUIProfContextWindow.ViewFamily(decorSearch.decor));
                // Tapping the dialog creates the professional flow for the job; the Always
                // callback releases the focuser whether the dialog resolves or rejects.
                npcDialog.Start(jobInfo).Tap(delegate {
                    var action = new FlowUseProfessional(runtimeProfessional.model, job);
			        action.AssignToBuilding(false);
                }).Always(delegate {
                    RuntimeNpc.Focuser.Blur();
                });
                return true;
            }
            return false;
        }
        public void Goto(Waypoints.Waypoint wp) {

        }

        /// <summary>
        /// Picks a random pedestrian waypoint on a road that is not being edited and lies within
        /// maxDistanceFromBuilding of the building centre. Returns null when wandersAround is unset
        /// or no road or waypoint data is found.
        /// </summary>
        protected Waypoints.Waypoint GetRandomRoadAroundBuilding() {
            if (wandersAround == null) return null;
            var buildingPos = wandersAround.BuildingMovementResult.CenterPoint;
            var sceneRoadBuilder = BRARIMEX.ServiceLocation.Services.Get<SceneRoadBuilder>();
            var roads = sceneRoadBuilder.placingRoads.Values.ToList().FindAll(r => !r.Editing && UnityEngine.Vector3.Distance(r.Position, buildingPos) <= maxDistanceFromBuilding);
            var road = roads.GetRandom();
            if (road == null) return null;
            var buildingWPs = waypointManager.GetBuildingWaypoints(road);
            if (buildingWPs == null) return null;
            return buildingWPs.GetWaypoints(WaypointsLayerCode.Pedestrian).GetRandom();
        }

        /// <summary>
        /// Chooses the next step from source's neighbours. With wandersAround set, it drops
        /// neighbours outside the radius, and non-road ones when travelsOnlyRoads is set. It then
        /// removes busy and masked-out waypoints, and interaction waypoints for non-citizens. No
        /// survivors returns source, one survivor is returned directly, and more get a trail-aware
        /// random pick. It returns null after teleporting, which tells Wander not to queue a path
        /// node.
        /// </summary>
        protected virtual Waypoints.Waypoint NextRandomWaypoint(Waypoints.Waypoint source) {
            var adjacent = waypointManager.GetAdjancentWaypoints(source);
            adjacent = adjacent ?? EmptyWaypointList;

            if (wandersAround != null) {
                UnityEngine.Vector3 buildingCenter = wandersAround.BuildingMovementResult.CenterPoint;
                for (int index = adjacent.Count - 1; index >= 0; index--) {
                    var entry = adjacent[index];
                    bool shouldRemove = false;
                    // For road-only wanderers, waypoints with no owner, or whose owner's building
                    // is not a road, are dropped.
                    shouldRemove = shouldRemove || (travelsOnlyRoads && (entry.Owner == null || !(entry.Owner.Building is IPlacingRoad)));
                    shouldRemove = shouldRemove || UnityEngine.Vector3.Distance(entry.position, buildingCenter) > maxDistanceFromBuilding;

                    if (shouldRemove) {
                        adjacent.RemoveAt(index);
                    }
                }

                // Counted before the busy and mask filters below. With one or no neighbours left,
                // the trail restarts at source, so earlier steps no longer steer later picks.
                if (adjacent.Count < 2) {
                    TrailClear(); // Clear can fix stucking at dead end in roads module waypoints
                    TrailAdd(source);
                }

                // No neighbour inside the building radius: jump to a random nearby road waypoint
                // instead of walking.
                if (adjacent.Count < 1) {
                    Waypoints.Waypoint randomWaypointInStreets = GetRandomRoadAroundBuilding();
                    if (randomWaypointInStreets == null) return source; // Fallback to dumb bug same waypoint, application should be near entrance
                    Engine.Teleport(randomWaypointInStreets, 0.1f, true); // Teleport is easier as he may get stuck on a deadend
                    view.PlayTeleportEffect();
                    return null;
                }
            }

            // Filter busy points
            for (int index = adjacent.Count - 1; index >= 0; index--) {
                Waypoints.Waypoint entry = adjacent[index];
                bool shouldRemove = false;
                shouldRemove = shouldRemove || entry.Busy;
                shouldRemove = shouldRemove || (travelMask != 0 && (travelMask & entry.Type) == 0);
                shouldRemove = shouldRemove || (prohibitedMask != 0 && (prohibitedMask & entry.Type) != 0);
                // Only RuntimeCitizen NPCs may step onto waypoints that carry an interaction.
                shouldRemove = shouldRemove || (RuntimeNpc is Runtime.RuntimeCitizen == false && entry.HasInteraction);
                if (shouldRemove) {
                    adjacent.RemoveAt(index);
                }
            }

            // Returning source makes Wander queue a path node to the waypoint the NPC is already
            // on.
            if (adjacent.Count == 0) {
                return source;
            } else if (adjacent.Count == 1) {
                return adjacent[0];
            }

            // Portals are excluded when the second- or third-newest trail entry is a portal.
            // Example: for trail [X, P, Y, Z] with portal P, the count is 4 and index 1 is P, so
            // usePortals is false for this pick.
            int trailCount = trail.Count;
            bool usePortals = true;
            if (trailCount > 1) {
                if (trail[trailCount - 2].IsPortal) {
                    usePortals = false;
                }

                if (trailCount > 2 && trail[trailCount - 3].IsPortal) {
                    usePortals = false;
                }
            }

            return GetRandomWaypoint(adjacent, usePortals);
        }

        protected virtual void FilterNextWaypoints(List<Waypoints.Waypoint> waypoints) {

        }

        /// <summary>
        /// Keeps waypoints that are not in the trail, and not portals when usePortals is false,
        /// then picks one from a pooled list. If that pick yields nothing, it falls back to a
        /// random waypoint from the full list, ignoring the trail and portal rules.
        /// </summary>
        private Waypoints.Waypoint GetRandomWaypoint(List<Waypoints.Waypoint> waypoints, bool usePortals) {
            if (waypoints == null) {
                return null;
            }

            var available = ListPool<object>.Lazy.Get();
            for (int i = 0, count = waypoints.Count; i < count; ++i) {
                var wp = waypoints[i];
                if (!usePortals && wp.IsPortal) {
                    continue;
                }

                if (trail.Contains(wp)) {
                    continue;
                }

                available.Add(wp);
            }

            return ObjectPoolCollections.LazyRandomReturn(available) as Waypoints.Waypoint ?? waypoints.GetRandom();
        }

        /// <summary>
        /// Finds the nearest pedestrian waypoint that matches the travel and prohibited masks. For
        /// a road-only wanderer bound to a building, a nearest waypoint off the roads or outside
        /// the radius triggers a teleport to a random nearby road waypoint and a null return. If
        /// there is no such road, it returns the nearest waypoint anyway.
        /// </summary>
        private Waypoints.Waypoint GetNearestWaypoint(UnityEngine.Vector3 position) {
            var nearest = waypointManager.FindNearestWaypoint(position, WaypointsLayerCode.Pedestrian, travelMask, prohibitedMask);
            if (nearest == null) return null;

            if (wandersAround != null) {
                var buildingCenter = wandersAround.BuildingMovementResult.CenterPoint;
                if (travelsOnlyRoads) {
                    if (nearest.Owner != null && nearest.Owner.Building is IPlacingRoad && (UnityEngine.Vector3.Distance(nearest.position, buildingCenter) <= maxDistanceFromBuilding)) {
                        return nearest;
                    }

                    Waypoints.Waypoint randomWaypointInStreets = GetRandomRoadAroundBuilding();
                    if (randomWaypointInStreets == null) return nearest; // Fallback to dumb bug same waypoint, application should be near entrance
                    
                    view.PlayTeleportEffect();
                    Engine.Teleport(randomWaypointInStreets, 0.1f, true); // Teleport is easier as he may get stuck on a deadend
                    return null;
                }
            }

            return nearest;
        }

        /// <summary>
        /// Starts each step. Does nothing while a step is pending or the NPC is busy. Otherwise it
        /// starts from the engine's current waypoint, or the nearest one if there is none, and
        /// queues one path node with ArrivedToWaypoint and ApproachedWaypoint as its callbacks.
        /// </summary>
        public void Wander() {
            if (travelingToNextWaypoint || IsBusy) {
                return;
            }
            var source = Engine.CurrentWaypoint ?? GetNearestWaypoint(transform.position);
            if (source == null) {
                return;
            }
            var next = NextRandomWaypoint(source);
            if (next == null) {
                return;
            }
            // Set before queuing so that any Wander call during the step returns early;
            // ArrivedToWaypoint clears it.
            travelingToNextWaypoint = true;
            Engine.AddPathNode(next, ArrivedToWaypoint, ApproachedWaypoint);
        }

        /// <summary>
        /// Passed to the engine with each path node; reports whether the job at wp could run for
        /// this NPC now.
        /// </summary>
        protected virtual bool ApproachedWaypoint(Waypoints.Waypoint wp) {
            return DecorManager.Mono.CanExecuteJobNow(wp, RuntimeNpc);
        }

        /// <summary>
        /// Records the arrival and clears the pending flag, then wanders again if the waypoint is
        /// disposed or busy. Otherwise it tries a job when CanDoActionNow allows, then a
        /// look-around, then an angry pause. It wanders on only if the NPC is still in wandering
        /// mode.
        /// </summary>
        protected virtual void ArrivedToWaypoint(Waypoints.Waypoint wp) {
            TrailAdd(wp);
            travelingToNextWaypoint = false;

            if (wp.Disposed || wp.Busy) {
                Wander();
                return;
            }
            if (CanDoActionNow(wp)) {
                RuntimeJob runtimeJob = DecorManager.Mono.GetJob(wp, RuntimeNpc, false);
                if (runtimeJob != null) {
                    // The job becomes the next behaviour and is applied at once, so wandering
                    // stops here.
                    var wander = new JobBehaviorDescription(runtimeJob, JobInitiator.Wandering);
                    RuntimeNpc.BehaviorController.SetNextBehavior(wander);
                    RuntimeNpc.BehaviorController.ApplyNextBehavior();
                    return;
                }
            }

            if (CanLookOut) {
                LookOut();
                return;
            } else if (CanAngry) {
                Angry();
                return;
            } else if (RuntimeNpc.IsWandering()) {
                Wander();
            }
        }
        /// <summary>
        /// Gate for starting a job on arrival. It needs at least 20 seconds since the last action,
        /// no current behaviour or an Autonomous one, and a job at wp that can run now. After those
        /// checks, a pending forceDoAction wins outright; without it, the controller's
        /// canDoInteraction flag decides.
        /// </summary>
        public bool CanDoActionNow(Waypoints.Waypoint wp) {
            if (GameTime.UnixTime() < RuntimeNpc.BehaviorController.timeLastAction.Add(new TimeSpan(0, 0, 0, 20))) {
                return false;
            }

            bool canAct = RuntimeNpc != null;
            canAct = canAct && (RuntimeNpc.BehaviorController.CurrentBehavior == null || RuntimeNpc.BehaviorController.CurrentBehavior.State == NpcBehaviorState.Autonomous);
		    if(!canAct) {
		        forceDoAction = false;
		        return false;
		    }
            if (!DecorManager.Mono.CanExecuteJobNow(wp, RuntimeNpc)) {
                forceDoAction = false;
                return false;
            }
            if (forceDoAction) {
                forceDoAction = false;
                return true;
            }
            else {
                bool isCanDoInteraction = RuntimeNpc.BehaviorController.canDoInteraction;
                if(!isCanDoInteraction) {
                    return false;
                }
                float probability = 1.0f;
                return UnityEngine.Random.value <= probability;
            }
        }

        /// <summary>
        /// Uses the NPC's own creature classifier for the outfit.
        /// </summary>
        public void ExecuteInteraction(InteractionEntity interaction) {
            ExecuteInteraction(interaction, RuntimeNpc.npcViewSettings.creatureClassifier);
        }

        /// <summary>
        /// Empties every outfit slot before applying the generated outfit, so nothing from an
        /// earlier look remains, then plays the interaction's animation.
        /// </summary>
        public void ExecuteInteraction(InteractionEntity interaction, CreatureClassifier creatureClassifier) {
            Runtime.OutfitParameter param = OutfitParameterGenerator.Mono.GenerateHumanOutfitterParameter(interaction, creatureClassifier);
            view.outfitter.EmptyAllSlots();
            view.outfitter.ApplyOutfit(param, creatureClassifier);
            PlayInteraction(interaction);
        }

        /// <summary>
        /// Prefers the runtime animation player, passing the interaction animation together with
        /// "idle"; falls back to the view's custom animation when there is no player.
        /// </summary>
        public void PlayInteraction(InteractionEntity interaction) {
            if (RuntimeNpc.animationPlayer != null) {
                RuntimeNpc.animationPlayer.Play(interaction.animation, "idle").AsPromise();
            }
            else {
                view.SetCustomAnimation(interaction.animation);
            }
        }

        /// <summary>
        /// Closes the widget and disposes it in the close callback; the field is nulled so repeated
        /// calls return early.
        /// </summary>
        void DestroyWorkExecutionWidget(bool closeContext) {
            if (workExecutionWidget == null) {
                return;
            }

            Brineria.UI.uGUI.uGUIExtensions.Close(workExecutionWidget, true, delegate (uGUIObject o) {
                DisposableExtensions.TryDispose(o);
            });
            workExecutionWidget = null;
        }

        /// <summary>
        /// Pauses for 2 to 4 seconds in the LookAround activity, then restores the earlier activity
        /// and wanders again. The timeout adds 3 seconds past the pause: at Time.time 100 with a
        /// wait of 2.5, the pause ends at 102.5 and CanLookOut stays false until 105.5.
        /// </summary>
        private void LookOut() {
            float wait = UnityEngine.Random.Range(2.0f, 4.0f);
            lookOutTimeout = Time.time + 3 + wait;

            Engine.Stop();
            AI.Activity act = this.Activity;
            this.Activity = AI.Activity.LookAround;
            IsBusy = true;
            Wait(wait, delegate {
                this.Activity = act;
                Engine.Go();
                IsBusy = false;
                Wander();
            });
        }

        /// <summary>
        /// Same pause pattern as LookOut, with a fixed 2-second Angry activity and no timeout, so
        /// only the low chance in CanAngry limits repeats.
        /// </summary>
        private void Angry() {
            Engine.Stop();
            AI.Activity act = this.Activity;
            this.Activity = AI.Activity.Angry;
            IsBusy = true;
            Wait(2.0f, delegate {
                this.Activity = act;
                Engine.Go();
                IsBusy = false;
                Wander();
            });
        }

        /// <summary>
        /// No per-tick work; wandering advances from path node callbacks and pause completions.
        /// </summary>
        protected override void Tick() {
        }


    }
}
