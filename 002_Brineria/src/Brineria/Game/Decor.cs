/*
 * Runs one decoration slot on a building module point. Create binds the component to a point and
 * registers it with the automation system. SwitchState or Load then picks a state and view, and
 * SwitchView loads the decor set asynchronously, takes a pooled view and parents it under this
 * object. Waypoints decide whether the decor is interactive; when it is, UI colliders are created
 * and gated by activity and the building editor's edit mode. Pointer events become highlights, or
 * a click that dispatches an NPC or finishes a world-based job. State and view indices are written
 * back into the attached save record after each view switch.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using Brineria.Automation;
using MonobehaviorExtensions;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.Config;
using Brineria.Game.Jobs;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI;
using Brineria.Game.Waypoints;
using Brineria.Motion;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Reactive;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using Services = BRARIMEX.ServiceLocation.Services;

namespace Brineria.Game
{
    /// <summary>
    /// Decor managed by ComplexBuilding.
    /// </summary>
    public class Decor : BaseDecor, IAutomationUnit, IAutomationBehavior
    {
        /// <summary>
        /// Registers a parameterless constructor with the shared factory, so instances can be
        /// produced without a public creation call.
        /// </summary>
        static Decor()
        {
            BRARIMEX.Factory.Initialize(() => new Decor());
        }

        #region Notifiers

        public event Action<Decor> OnStateChanged;

        public Action<Decor, bool> groupStateChanged;
        /// <summary>
        /// Fired by the HasActivity setter with the new value, only when the value really changes.
        /// </summary>
        public Action<Decor, bool> OnActivityChanged;
        public UIHoverControl AvaliableIcon;

        #endregion

        #region Static

        public static Decor Get(GameObject instance)
        {
            return instance.GetRemoteComponent<Decor>();
        }

        public static Decor Require(GameObject instance)
        {
            return instance.RequireRemoteComponent<Decor>();
        }

        /// <summary>
        /// Checks run in order: a null holder or null point return null without logging, a point
        /// without a decor view or decor entity logs an error, and a null states list logs a
        /// warning. Only then is the component fetched or added through Require, given its point
        /// and optional building, and submitted to the automation system.
        /// </summary>
        public static Decor Create(
            GameObject holder,
            ModulePointEntity point,
            IPlacingBuilding placingBuilding = null)
        {
            if (holder == null)
            {
                return null;
            }

            if (point == null)
            {
                return null;
            }

            if (!point.HasDecorView)
            {
                Debug.LogError("Point wasn't configured for decor " + point);
                return null;
            }

            if (point.DecorEntity == null)
            {
                Debug.LogError("Decor entity is null " + point);
                return null;
            }

            var states = point.DecorEntity.states;
            if (states == null)
            {
                Debug.LogWarning("Decor entity states are null or empty " + point.DecorEntity.path);
                return null;
            }

            Decor component = Require(holder);
            component.PointEntity = point;
            component.Building = placingBuilding;
            AutomationSystem.SubmitUnit(component);
            return component;
        }

        #endregion

        #region Property

        public string ViewName
        {
            get
            {
                // Returns an empty string while no state entity resolves for the current index,
                // for example after Release has set the index to -1.
                return CurrentStateEntity != null
                    ? CurrentStateEntity.GetView(CurrentViewIndex)
                    : string.Empty;
            }
        }

        private bool hasActivity;
        public bool HasActivity
        {
            get { return hasActivity; }
            // Setting the same value again does nothing, so listeners only see real transitions.
            set
            {
                if (hasActivity == value)
                {
                    return;
                }

                hasActivity = value;
                if (OnActivityChanged != null)
                {
                    OnActivityChanged(this, value);
                }
            }
        }

        private bool focused;
        public bool Focused
        {
            get { return focused; }
            // Focus drives the highlight with a faint yellow tint; a focused decor also ignores
            // the hover highlighting in OnUIEvent.
            set
            {
                if (focused == value)
                {
                    return;
                }

                focused = value;
                Highlight(value, Palette.A(Color.yellow, 0.1f));
            }
        }

        public bool HasInteraction { get; private set; }

        /// <summary>
        /// Watch on the building editor's edit mode that refreshes collider state on each change;
        /// disposed in OnDispose.
        /// </summary>
        private PropertyWatch inEditMode;

        public ModulePointEntity PointEntity { get; protected set; }

        public DecorEntity DecorEntity
        {
            get { return PointEntity.DecorEntity; }
        }

        public List<DecorStateEntity> States
        {
            get { return DecorEntity.states; }
        }

        public RuntimeDecor RuntimeDecor { get; protected set; }

        public bool HasView
        {
            get { return RuntimeDecor != null; }
        }

        public int CurrentStateIndex { get; private set; }
        public int CurrentViewIndex { get; private set; }

        public DecorStateEntity CurrentStateEntity
        {
            get
            {
                // Resolves through CurrentStateIndex on every access, so it follows SwitchState
                // and Release without any caching.
                return States.GetByIndex(CurrentStateIndex);
            }
        }

        public DecorState GetCurrentState()
        {
            return new DecorState() { viewIndex = CurrentViewIndex, stateIndex = CurrentStateIndex };
        }

        public bool IsInState(DecorState state)
        {
            return state.stateIndex == this.CurrentStateIndex && state.viewIndex == this.CurrentViewIndex;
        }

        public AI.RuntimePeopleItem AttachedItem;
        public DecorSave save;
        #endregion

        #region Building

        /// <summary>
        /// Building related to this decor, or null 
        /// if decor is not attached to a building 
        /// </summary>
        public IPlacingBuilding Building { get; protected set; }

        #endregion
        
        #region Logic
              
        public void SwitchState(DecorState decorState, bool tween = false)
        {
            SwitchState(decorState.stateIndex, decorState.viewIndex, tween);
        }
        
        /// <summary>
        /// An index outside the states list falls back to 0: with 3 states, index 5 or -2 both
        /// select state 0. A viewIndex of -1 or below passes a null view, which makes SwitchView
        /// pick a random view. The owning complex building is flagged as having changed decors
        /// before the view is rebuilt.
        /// </summary>
        public void SwitchState(int index, int viewIndex = -1, bool tween = false)
        {
            if (index >= States.Count || index < 0)
            {
                index = 0;
            }

            CurrentStateIndex = index;

            if (CurrentStateEntity == null)
            {
                Debug.LogErrorFormat("Can't switch to unknown state {0} {1}", CurrentStateIndex, DecorEntity);
                return;
            }

            string view = (CurrentStateIndex == index && viewIndex > -1) ? CurrentStateEntity.GetView(viewIndex) : null;

            if (Building != null)
            {
                // Raised before the asynchronous view load, so the flag is set even if the load
                // later finds no view.
                Building.PlacingWrapper.complexBuilding.DecorsChanged = true;
            }
            SwitchView(view, tween);
        }

        #endregion

        #region Initialization

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The callback ignores its arguments and only re-evaluates whether UI colliders should
            // be active.
            inEditMode = SceneBuildingEditorWatch.InEditMode(
                Services.Get<INewSceneBuildingEditor>(),
                (x, e) =>
                {
                    UpdateCollidersState();
                });

            RemoteComponent.RemoteEventUtility remoteEvents = this.RemoteEvents;
            // Physics is required on the remote object, and enable and disable events keep
            // collider activity in step with the object.
            remoteEvents.RequirePhysics();
            remoteEvents.Enable += OnGameObjectEnable;
            remoteEvents.Disable += OnGameObjectDisable;

            UpdateCollidersState();
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            inEditMode.TryDispose();
        }

        protected void OnGameObjectEnable(GameObject source)
        {
            UpdateCollidersState();
        }

        protected void OnGameObjectDisable(GameObject source)
        {
            UpdateCollidersState();
        }

        /// <summary>
        /// Colliders end up active only when the decor is Active and, if an editor service exists,
        /// it is not in edit mode. Null entries in the list are skipped.
        /// </summary>
        private void UpdateCollidersState()
        {
            if (uiColliders == null)
            {
                return;
            }
            bool enableColliders = Active;

            var editor = Services.Get<INewSceneBuildingEditor>();
            if (editor != null)
            {
                enableColliders &= !editor.InEditMode;
            }
            
            for (int i = 0; i < uiColliders.Count; i++)
            {
                BoxCollider uiCollider = uiColliders[i];
                if (uiCollider == null)
                {
                    continue;
                }
                uiCollider.gameObject.SetActive(enableColliders);
            }
        }

        #endregion

        #region Release

        /// <summary>
        /// Clears highlight and colliders and sets the state index to -1, so a pending set-load
        /// callback in SwitchView returns without building a view. With unbounce, the attached item
        /// and the view shrink out together. The view is detached from its parent and RuntimeDecor
        /// is cleared at once, while the pooled view itself is released only after every tween
        /// promise resolves. Without tweens, the view is released immediately and an already
        /// resolved promise is returned.
        /// </summary>
        public IPromise Release(bool unbounce = false)
        {
            Highlight(false);
            ClearUiColliders();
            CurrentStateIndex = -1;

            if (unbounce)
            {
                List<IPromise> promises = new List<IPromise>();
                if (AttachedItem.GameObjectReady())
                {
                    Transform goTransform = AttachedItem.GameObject.transform;
                    if (goTransform != null)
                    {
                        promises.Add(TweenDecorDisappear(goTransform));
                    }
                }
                var runtime = RuntimeDecor;
                if (runtime != null)
                {
                    Transform decorTransform = runtime.GameObject.transform;
                    // Detaching lets the shrink play even if the holder is moved or reused before
                    // the tween ends.
                    decorTransform.parent = null;
                    this.RuntimeDecor = null;
                    promises.Add(TweenDecorDisappear(decorTransform));
                }

                if (promises.Count > 0)
                {
                    return PromiseHelpers.WhenAll(promises).Tap(() =>
                    {
                        if (runtime != null)
                        {
                            runtime.Release();
                        }
                    });
                }
            }

            if (RuntimeDecor != null)
            {
                RuntimeDecor.Release();
            }
            this.RuntimeDecor = null;
            return Defer.Resolve();
        }

        #endregion

        #region Waypoints

        public void SetCurrentWaypoints(List<Waypoint> list)
        {
            currentWaypoints = list;
            ReinstantiateWaypoints();
        }

        /// <summary>
        /// Interaction is recomputed from scratch: a waypoint counts if it already has a runtime
        /// job or the decor manager can create one for it automatically. Each counting waypoint
        /// takes this decor as its alpha container, and UI colliders are created only when at least
        /// one waypoint counts.
        /// </summary>
        public void ReinstantiateWaypoints()
        {
            HasInteraction = false;
            if (currentWaypoints.IsNullOrEmpty())
            {
                return;
            }

            foreach (var waypoint in currentWaypoints)
            {
                bool hasInteraction = false;
                hasInteraction |= waypoint.RuntimeJob != null;
                hasInteraction |= DecorManager.Mono.CanAutoCreateJob(waypoint);

                if (!hasInteraction)
                {
                    continue;
                }
                
                HasInteraction = true;
                waypoint.alphaContainer = this;
            }

            if (!HasInteraction)
            {
                return;
            }

            CreateUiColliders();
        }
        #endregion


        
        #region Decor View

        /// <summary>
        /// Tears down the old view first, notifies listeners, clears view blockers and colliders,
        /// then requests the decor set by name. The callback may run later, so it re-checks that
        /// the object exists, that the decor was not released (index -1) and that it is alive. If
        /// the set is missing or the state has no views, it only saves.
        /// </summary>
        private void SwitchView(string view = null, bool bounce = false)
        {
            ReleaseRuntimeDecor();
            Highlight(false);
            if (OnStateChanged != null)
            {
                OnStateChanged(this);
            }
            ClearViewBlockers();
            ClearUiColliders();

            if (CurrentStateEntity == null)
            {
                return;
            }

            DecorSetParser.GetByName(DecorEntity.set, set =>
            {
                if (!GameObject)
                {
                    return;
                }
                if (CurrentStateIndex == -1)
                {                  
                    return;
                }
                if (!IsAlive || set == null || CurrentStateEntity == null ||
                    CurrentStateEntity.views.Count <= 0)
                {
                    Save();
                    return;
                }

                var views = CurrentStateEntity.views;
                string viewName = null;
                if (view != null)
                {
                    // A requested view matches any entry ending with it: for views ["x.table",
                    // "x.chair"] and view "chair", index 1 is chosen.
                    int viewIndex = views.FindIndex((it) => it.EndsWith(view));
                    if (viewIndex != -1)
                    {
                        viewName = view;
                        CurrentViewIndex = viewIndex;
                    }
                }

                if (viewName == null)
                {
                    // Random.Range with integer bounds excludes the upper bound, so with 3 views
                    // the index is 0, 1 or 2.
                    int index = UnityEngine.Random.Range(0, views.Count);
                    viewName = views.GetByIndex(index);
                    CurrentViewIndex = index;
                }

                var runtimeDecor = RuntimeDecorPool.Get(viewName);
                RuntimeDecor = runtimeDecor;

                if (runtimeDecor != null)
                {
                    
                    // The pooled view is parented under this decor and its stored object state
                    // restored before alpha setup and blocker analysis run on it.
                    runtimeDecor.GameObject.transform.ChildTo(Transform);
                    RuntimeDecor.RestoreGameObjectState();
                    ComplexBuilding.DecorInitAlphaComponent(RuntimeDecor.GameObject);

                    AnalizeViewBlockers();

                    if (DecorEntity.fade)
                    {
                        AlphaComponent.Fade(runtimeDecor.GameObject, 0f, 1f, 0.3f);
                    }

                    if (bounce)
                    {
                        Bounce();
                    }
                }
                else
                {
                    // A missing pooled view is reported only when its name does not contain
                    // "empty", in any letter case.
                    if (viewName.IndexOf("empty", StringComparison.OrdinalIgnoreCase) < 0)
                        Debug.LogError("can't find decor in pool: " + viewName);
                }

                // Second notification, after the new view exists; the first one in this method
                // fired before the load.
                if (OnStateChanged != null)
                {
                    OnStateChanged(this);
                }

                Save();
            });
        }

        /// <summary>
        /// Assumes RuntimeDecor is set. The view restores its stored state, then scales up from the
        /// CalcTweenScale size to its current scale; an attached item is reset to unit scale before
        /// doing the same.
        /// </summary>
        public void Bounce()
        {
            this.RuntimeDecor.RestoreGameObjectState();
            Transform decorTransform = this.RuntimeDecor.GameObject.transform;
            TweenDecorAppear(decorTransform);
            if (AttachedItem.GameObjectReady())
            {
                Transform goTransform = AttachedItem.GameObject.transform;
                if (goTransform != null)
                {
                    goTransform.localScale = UnityEngine.Vector3.one;
                    TweenDecorAppear(goTransform);
                }
            }
        }

        /// <summary>
        /// RuntimeDecor is cleared before the release starts, so a fading view can no longer be
        /// reached through this decor. With fade enabled, the view is released when its 0.3 second
        /// fade to alpha 0 ends.
        /// </summary>
        private void ReleaseRuntimeDecor()
        {
            if (RuntimeDecor == null)
            {
                return;
            }

            var dec = RuntimeDecor;
            RuntimeDecor = null;

            if (DecorEntity.fade)
            {
                AlphaComponent.Begin(dec.GameObject, 0f, 0.3f, dec.Release);
            }
            else
            {
                dec.Release();
            }
        }

        /// <summary>
        /// Dead decors get no colliders; newly built ones are at once switched on or off by the
        /// active and edit-mode rules.
        /// </summary>
        protected override void CreateUiColliders()
        {
            if (!IsAlive)
            {
                return;
            }
            base.CreateUiColliders();
            UpdateCollidersState();
        }

        #endregion

        #region UIEvents

        /// <summary>
        /// Guards run in order: a negative verification result stops the event, then a full camera
        /// block. A HUD not in its main layout or a partly transparent decor hands the event to
        /// generic processing. A decor without interaction bubbles everything except drag. Hover
        /// and end-drag bubble and update the highlight unless focused or an NPC is being dragged.
        /// Drag clears the highlight and bubbles when not focused. Only left clicks act.
        /// </summary>
        protected override void OnUIEvent(uGUIEventListener source)
        {
            var info = new GameEventInfo(this, GameEventReceiver.Decoration, source);
            if (GameEventVerify.Default.Verify(info, UIGenericEvents.Process) < 0)
            {
                return;
            }

            if (CameraControl.GlobalBlocker.HasBlock(CameraBlockFlags.All))
            {
                return;
            }

            IHUDWindow hud = WindowService.HUDWindow;
            if (hud != null && hud.Layout != HUDWindow.Layout.Main)
            {
                UIGenericEvents.ProcessEvent(source);
                return;
            }

            if (Alpha < 1)
            {
                UIGenericEvents.ProcessEvent(source);
                return;
            }

            var eventType = source.EventType;
            if (HasInteraction == false && eventType != EventTriggerType.Drag)
            {
                source.RouteEvent(EventRouting.Bubble);
                return;
            } 
            switch (eventType)
            {

                case EventTriggerType.PointerEnter:
                case EventTriggerType.PointerExit:
                case EventTriggerType.EndDrag:
                    source.RouteEvent(EventRouting.Bubble);
                    if (!Focused && NpcDragManager.DraggedNpc == null)
                        Highlight(source.IsOver);
                    break;
                case EventTriggerType.Drag:
                    if (!Focused)
                    {
                        Highlight(false);
                        source.RouteEvent(EventRouting.Bubble);
                    }
                  
                    return;
                case EventTriggerType.PointerClick:

                    if (source.PointerData.IsLeftMouse())
                    {
                        ClickOnDecor(source);
                    }
                    break;
            }
        }
      
        /// <summary>
        /// A pending world-based job is finished first and ends the click. Otherwise a random
        /// interactive waypoint is taken, and the chain stops quietly if the player lacks its
        /// profession, no professional exists after refreshing runtime data from the model, or
        /// spawning the professional's view returns a negative result. When every step passes, the
        /// professional is sent to work at the waypoint.
        /// </summary>
        public void ClickOnDecor(uGUIEventListener source)
        {
            if (FinishWorldBasedJob())
            {
                return;
            }

            var waypoint = currentWaypoints.GetRandom(x => x.HasInteraction);
            if (waypoint == null)
            {
                return;
            }
            var prof = waypoint.Interaction.Prof;
            if (prof == null)
            {
                Debug.Log("Required prof does not exist on this interaction. Doing nothing.");
                return;
            }

            var playerProf = GameService.ActivePlayer.Staff.GetProf(prof.ID);
            if (playerProf == null)
            {
                return;
            }
            var npcManager = Services.Get<NpcManager>();
            npcManager.UpdateRuntimeFromModel();
            var professional = npcManager.GetProfessional(prof.ID);
            if (professional == null)
            {
                return;
            }

            if (professional.TrySilentSpawnView() < 0)
            {
                return;
            }

            var npcWork = new NpcWork(professional);
            npcWork.OnDecor(waypoint);


        }

        /// <summary>
        /// Reports the finished contract to the decor manager with a null second argument; returns
        /// true when a job was found and finished.
        /// </summary>
        private bool FinishWorldBasedJob()
        {
            var dataWorldBased = GetWorldBasedJob();
            if (dataWorldBased != null)
            {
                DecorManager.Mono.JobContractFinished(dataWorldBased.RuntimeJob, null);
                return true;
            }
            return false;
        }

        public Waypoint GetWorldBasedJob()
        {
            if (currentWaypoints == null)
            {
                return null;
            }
            // Picks a random waypoint whose runtime job is world-based, or null when none matches.
            return currentWaypoints.GetRandom(x => x.RuntimeJob != null && x.RuntimeJob.playerJob.JobEntity.WorldBased);
        }

        #endregion

        #region Save

        /// <summary>
        /// Without an attached save record nothing is written; Load attaches one.
        /// </summary>
        public void Save()
        {
            if (save == null)
            {
                return;
            }
            
            save.state = CurrentStateIndex;
            save.viewIndex = CurrentViewIndex;

        }

        /// <summary>
        /// The record is stored before switching, so the switch's final Save writes the resolved
        /// state and view back into the same record.
        /// </summary>
        public void Load(DecorSave state)
        {
            save = state;
            SwitchState(state.state, state.viewIndex);
        }

        #endregion


        public void InitializeView(bool tween)
        {
            SwitchState(0, -1, tween);
        }

        /// <summary>
        /// Grows from the reduced scale to the transform's current scale over 0.3 seconds with a
        /// back ease-out.
        /// </summary>
        public static ICancelablePromise TweenDecorAppear(Transform transform)
        {
            var easing = new Brineria.Motion.BackEase() { EaseMode = Brineria.Motion.EasingMode.EaseOut };
            var scale = CalcTweenScale(transform);
            return transform.LinearSmoothScale(scale, transform.localScale, 0.3f, easing);
        }

        /// <summary>
        /// Shrinks from the current scale to the reduced scale over 0.2 seconds with a back
        /// ease-in.
        /// </summary>
        public static ICancelablePromise TweenDecorDisappear(Transform transform)
        {
            var easing = new Brineria.Motion.BackEase() { EaseMode = Brineria.Motion.EasingMode.EaseIn };
            var scale = CalcTweenScale(transform);
            return transform.LinearSmoothScale(transform.localScale, scale, 0.2f, easing);
        }

        /// <summary>
        /// Each axis is reduced to 0.01 only when the mesh extent is under 5 and the absolute
        /// offset from position to collider center is under 5; other axes keep their scale. Extents
        /// (1, 3, 8) with offset (0.5, -2, 0) give |offset| (0.5, 2, 0), so x and y become 0.01 and
        /// z is kept.
        /// </summary>
        private static Vector3 CalcTweenScale(Transform transform)
        {
            var scale = transform.localScale;

            var meshBounds = transform.GetSharedMeshBounds();
            var extents = meshBounds.extents;
            var pivot = transform.position - transform.GetColliderBounds().center;
            pivot = Vector3.Max(pivot, -pivot);
            if ((extents.x < 5f && pivot.x < 5f))
            {
                scale.x = 0.01f;
            }
            if ((extents.y < 5f && pivot.y < 5f))
            {
                scale.y = 0.01f;
            }
            if ((extents.z < 5f && pivot.z < 5f))
            {
                scale.z = 0.01f;
            }
            return scale;
        }
        /// <summary>
        /// True when an incomplete task of an active quest has a job objective with the Complete
        /// action whose job entity equals the job entity of a world-based job waiting on this
        /// decor.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                foreach (var playerQuest in GameService.ActivePlayer.Quests.ActivePlayerQuests)
                {
                    foreach (var task in playerQuest.GetTasks())
                    {
                        if (task.IsComplete)
                        {
                            continue;
                        }

                        var questTaskEntity = task.TaskEntity;
                        if (questTaskEntity == null)
                        {
                            continue;
                        }

                        var jobObjective = questTaskEntity.Objective as JobObjective;
                        bool isJobObjective = jobObjective != null && jobObjective.Action == JobAction.Complete;
                        if (!isJobObjective)
                        {
                            continue;
                        }

                        var entity = jobObjective.Entity;
                        Brineria.Game.Jobs.JobEntity itemJob;
                        if (!entity.AsJob(out itemJob))
                        {
                            continue;
                        }
                        var job = GetWorldBasedJob();
                        if (job == null)
                        {
                            continue;
                        }
                        if (itemJob == job.RuntimeJob.playerJob.JobEntity)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// The automation system's action finishes any pending world-based job and reports success
        /// whether or not one existed.
        /// </summary>
        public IUnitAction Resolve(IAutomationActor actor)
        {
            FinishWorldBasedJob();
            return new UnitAction.Constant(UnitActionState.Success);
        }
        public IAutomationBehavior Behavior
        {
            get { return this; }
        }
    }

    /// <summary>
    /// Plain pair of state and view indices used to capture and compare a decor's visual state.
    /// </summary>
    public struct DecorState
    {
        public int stateIndex;
        public int viewIndex;

        public override string ToString()
        {
            return string.Format("DecorState: {0}.{1}", stateIndex, viewIndex);
        }
    }
}
