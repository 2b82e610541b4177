/*
 * Puts a clickable, hoverable control on each placed city building and links it to game state. It
 * picks which icon floats above the building, collects finished contracts, and routes pointer
 * input to focus, selection, long-press moving and window opening. Every instance adds itself to a
 * static Registry in Awake and leaves it in OnDestroy; static lookups and broadcast methods walk
 * that registry. Init must run before Start can finish, because Start waits until a PlayerBuilding
 * exists. Contract, open-state and edit-mode watches only raise dirty flags; LateUpdate then
 * recomputes the hover icon and the attach point at most once per frame.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Config;
using Brineria.Game.Jobs;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using Brineria.Collections;
using Brineria.Components;
using Brineria.Motion;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using Scripts.Buildings.Editing;
using UnityEngine;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Grid;
using CityBuilder.Managers;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using BRARIMEX.Extensions;
using BRARIMEX.Reactive;
using BRARIMEX.ServiceLocation;
using BRARIMEX.UI;
using BRARIMEX.Unity;
using BRARIMEX.Utility;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Brineria.Game.UI
{
    public class UIBuildingControl : MonoBehaviour, IDisposable, IStore<PlayerBuilding>, IRenderer, IState, IView,
        IVisibilitySwitch, IAlphaContainer, IState<PlayerBuilding>
    {
        /// <summary>
        /// Fetched by the first control whose DoInit runs and then shared by all controls. Its road
        /// collection event is subscribed once, to the static OnRoadCollectionChanged.
        /// </summary>
        protected static SceneRoadBuilder roadService;
        /// <summary>
        /// Also shared and set once in DoInit. GetHoverToDisplay, OnUIEventTrace and the Start
        /// watch read it to learn whether the scene editor is in edit mode.
        /// </summary>
        protected static INewSceneBuildingEditor editorService;
        /// <summary>
        /// Handlers added through the static TraceEvent. InvokeTraceEvent runs them with the
        /// control and the pointer listener whenever a UI event passes the block checks in
        /// OnUIEventTrace.
        /// </summary>
        protected static EventList<Action<UIBuildingControl, uGUIEventListener>> traceEventList;

        /// <summary>
        /// At most one click-help blink runs across all controls. ConstructionClickHelp stops the
        /// previous one before replaying its own, and StopHint or OnAnyClick clear it.
        /// </summary>
        protected static Routine activeHelpRoutine;

        /// <summary>
        /// Loaded from MotionConfig the first time any control plays OnClickRoutine and reused
        /// after that.
        /// </summary>
        protected static UnityEngine.AnimationCurve constructionClickCurve;

        protected static LazyService<PlayerCommerceService> lazyCommerce;

        /// <summary>
        /// Every live control, added in Awake and removed in OnDestroy. ByEntity, ByUID and the
        /// broadcast helpers scan it linearly up to size.
        /// </summary>
        public static readonly DynamicArray<UIBuildingControl> Registry = new DynamicArray<UIBuildingControl>();
        /// <summary>
        /// Drop contents waiting for a building's control, keyed by PlayerBuilding.ID. Start plays
        /// the list for its own ID once and then removes the entry.
        /// </summary>
        public static readonly Dictionary<int, List<DropContent>> DelayContent = new Dictionary<int, List<DropContent>>();

        /// <summary>
        /// Runs once per type. It hooks global ticket watches so that every registered control
        /// reacts together when hover-blocking or HUD-visibility tickets change.
        /// </summary>
        static UIBuildingControl()
        {
            // When a BlockConstructionHoverHighlight ticket becomes active, the highlight is
            // cleared on every control. When no ticket is active, the callback does nothing and
            // highlights come back only on the next hover.
            GameTickets.BlockConstructionHoverHighlight.HasActiveWatch((x, e) =>
            {
                var tickets = x as Tickets;
                if (tickets == null || !tickets.HasActive())
                    return;
                for (int index = 0; index < Registry.size; ++index)
                {
                    Registry[index].UpdateHoverHighlight(false);
                }
            }, false);
            // These three tickets change which hover GetHoverToDisplay returns, so every control
            // is marked dirty and recomputes in its next LateUpdate.
            GameTickets.NotVisibleHUD.HasActiveWatch((x, e) => SetDirtyEveryHover(), false);
            GameTickets.HalfVisibleHUD.HasActiveWatch((x, e) => SetDirtyEveryHover(), false);
            GameTickets.BlockConstructionHovers.HasActiveWatch((x, e) => SetDirtyEveryHover(), false);
        }

        /// <summary>
        /// Shows the base construction window for the given building. The data is assigned inside
        /// the WhenExclusive callback, before the window is made visible.
        /// </summary>
        public static void OpenBaseConstructionWindow(PlayerBuilding construction)
        {
            WindowService.BaseConstructionWindow.WhenExclusive(x =>
            {
                x.Data.Construction = construction;
                x.Visible = true;
            });
        }

        /// <summary>
        /// Opens the finder on the item collection whose award matches the building's first
        /// required item, using the profession-collection layout.
        /// </summary>
        public static void OpenFinderWindow(PlayerBuilding construction)
        {
            var finder = WindowService.FinderController;

            var building = construction.GetBuilding();
            // Only the first entry of RequireItems is used to choose the collection.
            ItemCount worker = building.RequireItems.FirstOrDefault();
            // Find returns the first collection whose Award.ItemID equals the required item's ID,
            // or null when none matches.
            ItemCollectionEntity collection = GameData.Collections.Find(x => x.Award.ItemID == worker.ItemID);

            finder.Data.Collection = collection;
            finder.Layout = uGUIFinderController.LayoutType.ProfCollection;

            finder.Focus();
        }

        /// <summary>
        /// Exposes traceEventList as a normal C# event so that outside code can listen to every
        /// building's traced UI events.
        /// </summary>
        public static event Action<UIBuildingControl, uGUIEventListener> TraceEvent
        {
            add => traceEventList += value;
            remove => traceEventList -= value;
        }

        /// <summary>
        /// Can be set in the inspector or by Init. Otherwise the BuildingWrapper property resolves
        /// it lazily.
        /// </summary>
        [SerializeField]
        protected PlacingWrapper buildingWrapper;

        /// <summary>
        /// The placed building this control decorates. It is set by either Init overload, and
        /// PlayerBuilding and BuildingEntity return null until then.
        /// </summary>
        protected IPlacingBuilding buildingObject;

        /// <summary>
        /// Collects the property watches made in DoInit, Start and ListenContract. OnDestroy
        /// disposes all of them together.
        /// </summary>
        protected System.Reactive.Disposables.CompositeDisposable disposable;

        /// <summary>
        /// Dirty flags read by LateUpdate. Setting one is cheap, so many events in a frame cause
        /// only one UpdateHover or UpdateHoverPoint.
        /// </summary>
        protected bool isDirtyHover;
        protected bool isDirtyBounds;

        /// <summary>
        /// Per-instance blocking tickets. OnAnyHover and OnUIEventTrace check them together with
        /// the shared Global.BlockUIEvents.
        /// </summary>
        private readonly Tickets _blockUIEvents = new Tickets();
        private readonly Tickets _tweenTickets = new Tickets();

        /// <summary>
        /// A stored Main means "follow the game's current view". For example, with viewMode Main
        /// and the active view in Visit, the getter returns Visit. Any other stored value overrides
        /// the game view.
        /// </summary>
        public GameViewMode ViewMode
        {
            get { return viewMode == GameViewMode.Main ? GameService.Active.View.ViewMode : viewMode; }
            set { viewMode = value; }
        }

        /// <summary>
        /// Recomputed in OnContractChanged. LateUpdate uses them to keep contract decors and barter
        /// progress updated every frame.
        /// </summary>
        protected bool hasContractJob;
        protected bool hasSaleContract;

        protected uGUIEventListener uiEventSource;
        protected uGUIEventListener fallThroughTrace;

        protected GameViewMode viewMode;

        /// <summary>
        /// Created in ListenContract with no subject. OnContractChanged points it at the current
        /// contract's view so that OnContractReady marks the hover dirty when that contract becomes
        /// ready.
        /// </summary>
        protected PropertyWatch contractReadyWatch;

        /// <summary>
        /// clickRoutine is the scale-and-lift bounce from OnClickRoutine, clickHelpRoutine is the
        /// cyan blink hint, and waitDoubleClickRoutine waits 0.2 seconds before calling OnUIClick.
        /// All three are built in Awake.
        /// </summary>
        protected Routine clickRoutine;
        protected Routine waitDoubleClickRoutine;
        protected MultiplyWork clickHelpRoutine;

        protected RoutineScheduler scheduler;

        /// <summary>
        /// One queue entry reused by LaunchEffectInQueue, so this building never has more than one
        /// effect waiting in the window queue.
        /// </summary>
        protected GameQueueObject effectQueueObject;

        protected UIConstructionFocus focuser;

        /// <summary>
        /// Guards ListenContract so that its watches are added at most once, even though both Start
        /// and OnIsOpenChanged may call it.
        /// </summary>
        bool isContractListening;

        public IPlacingBuilding BuildingObject
        {
            get { return buildingObject; }
        }

        public PlayerBuilding PlayerBuilding
        {
            get { return buildingObject != null ? buildingObject.PlayerBuildingEntity : null; }
        }

        public BuildingEntity BuildingEntity
        {
            get { return buildingObject != null ? buildingObject.BuildingEntity : null; }
        }

        public BuildSettingsEntity BuildingSettings
        {
            get { return BuildingEntity != null ? BuildingEntity.GetSettings() : null; }
        }

        /// <summary>
        /// Resolves the wrapper from BuildService on first use and caches it in the field. Some
        /// methods read the field directly and so depend on it having been resolved or assigned.
        /// </summary>
        public PlacingWrapper BuildingWrapper
        {
            get { return buildingWrapper ?? (buildingWrapper = BuildService.GetWrapper(BuildingObject)); }
        }

        public Tickets BlockUIEvents
        {
            get { return _blockUIEvents; }
        }

        public Tickets TweenTickets
        {
            get { return _tweenTickets; }
        }

        /// <summary>
        /// Created on first access. Selection, click handling and focus queries all go through this
        /// one instance.
        /// </summary>
        public UIConstructionFocus Focuser
        {
            get { return focuser ?? (focuser = new UIConstructionFocus(this)); }
        }

        bool _blockHover;
        private bool _hideHoverWhileInFocus;

        /// <summary>
        /// Setting either flag only marks the hover dirty. The new value takes effect at the next
        /// LateUpdate.
        /// </summary>
        public bool HideHoverWhileInFocus
        {
            get { return _hideHoverWhileInFocus; }
            set
            {
                _hideHoverWhileInFocus = value;
                SetDirtyHover();
            }
        }

        public bool BlockHover
        {
            get { return _blockHover; }
            set
            {
                _blockHover = value;
                SetDirtyHover();
            }
        }

        /// <summary>
        /// The getter prefers the focus service's active proxy and falls back to the attachment
        /// stored under ConstructionKey. Either is accepted only if it is a UIBuildingControl.
        /// Setting a live control focuses it. Setting null, or a destroyed control, detaches and
        /// blurs the current selection, if any.
        /// </summary>
        public static UIBuildingControl Selection
        {
            get
            {
                return (FocusService.Mono.UI.GetActiveProxy() as UIBuildingControl) ??
                       (FocusService.Mono.UI.GetAttachment(FocusService.ConstructionKey) as UIBuildingControl);
            }
            set
            {
                // Uses Unity's object truth test, so a destroyed control takes the clearing
                // branch.
                if (value)
                {
                    value.Focuser.Focus();
                }
                else
                {
                    var source = Selection;
                    if (source == null)
                        return;
                    source.Focuser.Detach();
                    source.Focuser.Blur(true);
                }
            }
        }

        /// <summary>
        /// Maps a data entity to its registered control before selecting it. A null entity clears
        /// the selection. An entity with no live control is only logged.
        /// </summary>
        public static void SetSelection(PlayerBuilding entity)
        {
            if (entity == null)
            {
                Selection = null;
            }
            else
            {
                var construction = ByEntity(entity);
                if (construction)
                    Selection = construction;
                else
                    Debug.Log("Fail to set selection: " + entity);
            }
        }

        protected static Player Player
        {
            get { return GameService.Active.View.ActiveView.Player; }
        }

        /// <summary>
        /// Returns the first registered control whose PlayerBuilding equals the entity, or null.
        /// Null slots are skipped.
        /// </summary>
        public static UIBuildingControl ByEntity(PlayerBuilding entity)
        {
            for (int index = 0; index < Registry.size; ++index)
            {
                var obj = Registry.array[index];
                if (obj != null && obj.PlayerBuilding == entity)
                {
                    return obj;
                }
            }

            return null;
        }

        /// <summary>
        /// Like ByEntity, but matches on PlayerBuilding.ID and skips controls that have no building
        /// yet.
        /// </summary>
        public static UIBuildingControl ByUID(int uid)
        {
            for (int index = 0; index < Registry.size; ++index)
            {
                var obj = Registry.array[index];
                if (obj == null) continue;
                var playerBuilding = obj.PlayerBuilding;
                if (playerBuilding == null) continue;
                if (playerBuilding.ID != uid) continue;
                return obj;
            }

            return null;
        }

        /// <summary>
        /// Applies visibility to every registered control, which passes it to its hover and drop
        /// sub-controls.
        /// </summary>
        public static void ForEachSetVisible(bool visible)
        {
            for (int index = 0, count = Registry.size; index < count; ++index)
            {
                Registry.array[index].SetVisible(visible);
            }
        }

        /// <summary>
        /// Marks every registered control for a hover refresh in its next LateUpdate. Used when a
        /// global condition changes.
        /// </summary>
        public static void SetDirtyEveryHover()
        {
            for (int index = 0, count = Registry.size; index < count; ++index)
            {
                Registry.array[index].SetDirtyHover();
            }
        }

        protected static void InvokeTraceEvent(UIBuildingControl source, uGUIEventListener uiEvents)
        {
            traceEventList.Execute(source, uiEvents);
        }

        /// <summary>
        /// Any change to the road collection can change road connectivity for any building. So each
        /// control that has a building refreshes its road status and marks its hover dirty.
        /// </summary>
        static void OnRoadCollectionChanged(object x, NotifyCollectionChangedEventArgs e)
        {
            for (int index = 0, count = Registry.Count; index < count; ++index)
            {
                var building = Registry[index];
                if (building.buildingObject == null)
                    continue;
                building.buildingObject.UpdateRoadConnectionStatus();
                building.SetDirtyHover();
            }
        }

        /// <summary>
        /// World point above the building where hover icons and drops anchor. If the inspector
        /// leaves it empty, DoInit creates it, and UpdateHoverPoint moves it when bounds change.
        /// </summary>
        public UnityEngine.Transform attachPoint;

        public UIHoverControl hoverControl;
        public UIDropControl dropControl;
        public UIEventTrace uiEvents;
        protected uGUILongPress longPress;

        /// <summary>
        /// Live value from GetWindowHoverPoint, assigned in DoInit. It yields null when the control
        /// is destroyed or has no marker transform.
        /// </summary>
        public ILiveValue<Vector3?> WindowHover { get; protected set; }

        /// <summary>
        /// Entry point when only the placing building is known. The wrapper is resolved later
        /// through BuildingWrapper.
        /// </summary>
        public void Init(IPlacingBuilding building)
        {
            buildingObject = building;
            // The bounds refresh is delayed one frame; see UpdateHoverPointOnInit.
            StartCoroutine(UpdateHoverPointOnInit());
            DoInit();
        }

        /// <summary>
        /// Entry point when the wrapper is already known. The building object is taken from the
        /// wrapper, so the lazy lookup is never needed.
        /// </summary>
        public void Init(PlacingWrapper buildingWrapper)
        {
            this.buildingWrapper = buildingWrapper;
            this.buildingObject = buildingWrapper.placingBuilding;

            StartCoroutine(UpdateHoverPointOnInit());
            DoInit();
        }

        /// <summary>
        /// Shared setup for both Init overloads. It relies on Awake having created disposable. It
        /// registers this control as the building's icon manager, sets up the static services once,
        /// adds sub-components when the inspector left them empty, and connects the hover watches.
        /// It ends by emitting INITIALIZED.
        /// </summary>
        protected void DoInit()
        {
            buildingObject.BuildingIconManager = this;
            // Only the first initialized control subscribes, so the static road handler is
            // attached exactly once, however many buildings exist.
            if (roadService == null)
            {
                roadService = Services.Get<SceneRoadBuilder>();
                roadService.RoadNotifyCollection.OnCollectionChanged += OnRoadCollectionChanged;
            }

            // The editor watch is also installed once. It keeps the global selection in step with
            // the building mover for all controls.
            if (editorService == null)
            {
                editorService = Services.Get<INewSceneBuildingEditor>();
                SceneBuildingEditorWatch.BuildingMover(editorService, (o, e) =>
                {
                    var editor = o as ISceneBuildingEditor;

                    // An EditMode of 0 ignores mover changes completely.
                    if (editor.EditMode == 0)
                        return;

                    // With no live mover, the selection is cleared. The exception is a Rotate
                    // operation while the editor is still in edit mode, which keeps the current
                    // selection.
                    var mover = editor.BuildingMover;
                    if (mover == null || mover.IsDisposed)
                    {
                        var operation = editorService.BuildingEditingOperation;
                        switch (operation)
                        {
                            case BuildingEditingOperation.Rotate:
                                if (!editor.InEditMode)
                                {
                                    SetSelection(null);
                                }

                                break;
                            default:
                                SetSelection(null);
                                break;
                        }
                    }
                    else
                    {
                        // A new mover selects the building it carries, so the moved building
                        // becomes the focused control.
                        SetSelection(mover.PlacingBuilding.PlayerBuildingEntity);
                    }
                }, false);
            }

            // Position changes only mark the hover dirty. The subscription ends when disposable is
            // disposed in OnDestroy.
            disposable.Add(
                            buildingObject.PlacementPivotPoint(OnPositionChanged)
                    );

            // Sub-controls are reused if already present and only created or required when
            // missing. The drop control gets a back reference to this control.
            if (dropControl == null)
                dropControl = gameObject.AddComponent<UIDropControl>();
            dropControl.buildingControl = this;

            if (hoverControl == null)
                hoverControl = this.RequireComponent<UIHoverControl>();

            // uiEvents feeds all pointer input into OnUIEventTrace.
            if (uiEvents == null)
                uiEvents = UIEventTrace.Get(gameObject);
            uiEvents.Trace += OnUIEventTrace;

            // Must exist before the drop and hover controls receive it below. CreateAttachPoint
            // places it from the current bounds.
            if (attachPoint == null)
                attachPoint = CreateAttachPoint().transform;
            dropControl.attachPoint = attachPoint;
            hoverControl.AttachPoint = attachPoint;

            WindowHover = new FunctionValue<Vector3?>(GetWindowHoverPoint);

            // Worker and ContractCreator hovers need a texture loaded separately, so a change to
            // either hover type triggers UpdateWorkerHoverTexture.
            UIHoverControlWatch.HoverType(hoverControl, (x, e) =>
            {
                var type = (x as UIHoverControl).HoverType;
                switch (type)
                {
                    case HoverType.Worker:
                    case HoverType.ContractCreator:
                        UpdateWorkerHoverTexture();
                        break;
                }
            }, true);

            // The attach point height depends on whether a hover object exists (see
            // UpdateHoverPoint), so any change of hover object re-dirties the bounds.
            UIHoverControlWatch.HoverObject(hoverControl, (x, e) => SetDirtyBounds(), true);

            BuildingViewEvent.INITIALIZED.Emit<IStore<PlayerBuilding>>(this);
        }

        /// <summary>
        /// Searches this transform's hierarchy for a transform named WINDOW_HOVER_POINT and returns
        /// its world position. It returns null when this control is destroyed or no such transform
        /// exists.
        /// </summary>
        Vector3? GetWindowHoverPoint()
        {
            if (!this)
                return null;
            var windowHoverPoint =
                UnityTools.FindByMatch(transform, x => x.name == "WINDOW_HOVER_POINT");
            if (windowHoverPoint == null)
                return null;
            return windowHoverPoint.position;
        }

        public void SetVisible(bool value)
        {
            SetVisible(value, false);
        }

        /// <summary>
        /// Forwards visibility to the hover and drop sub-controls, skipping any that are missing or
        /// destroyed.
        /// </summary>
        public void SetVisible(bool value, bool animate)
        {
            if(hoverControl) hoverControl.SetVisible(value);
            if (dropControl) dropControl.SetVisible(value);
        }

        [ContextMenu("Set hover dirty, baby")]
        public void SetDirtyHover()
        {
            isDirtyHover = true;
        }

        public void SetDirtyBounds()
        {

            isDirtyBounds = true;
        }

        /// <summary>
        /// Applies the hover chosen by GetHoverToDisplay to the hover control and then clears the
        /// dirty flag. BlockHover replaces the chosen type with None, except in the Money branch,
        /// which tests display directly.
        /// </summary>
        public void UpdateHover()
        {
            HoverType display = GetHoverToDisplay();

            if (hoverControl)
            {
                HoverType hover = BlockHover ? HoverType.None : display;

                // A GameEntity hover shows one prefab view per contract in the queue whose view is
                // ready. The pooled array is released by the using block after the hover control
                // has read it.
                if (hover == HoverType.GameEntity)
                {
                    PlayerContractQueue playerContractQueue = PlayerBuilding.contractQueue;
                    IList<PlayerContract> contracts = playerContractQueue.Contracts;
                    using (var visible = DynamicArray<GameEntity>.Get())
                    {
                        for (int index = 0, count = contracts.Count; index < count; ++index)
                        {
                            PlayerContract playerContract = contracts[index];

                            if (!playerContract.view.IsReadyView) continue;

                            Brineria.Game.Jobs.JobEntity jobEntity = playerContract.JobEntity;
                            visible.Add(jobEntity.GetPrefabView());
                        }

                        hoverControl.SetGameEntityHover(visible, true);

                    }
                }
                else if (display == HoverType.Money)
                {
                    hoverControl.SetGameEntityHover(GameEntity.Money, true);
                }
                else
                {

                    hoverControl.SetHover(hover, true);
                }
            }


            // Cleared even when there is no hover control, so LateUpdate does not retry every
            // frame.
            isDirtyHover = false;
        }

        protected bool WantContextWindow()
        {
            return false;
        }

        /// <summary>
        /// Called each LateUpdate while hasContractJob is set. It refills the contract decors from
        /// the current contract progress. It reads the wrapper field directly, without lazy
        /// resolution.
        /// </summary>
        void UpdateContractJobDecorStates()
        {
            PlayerContract contract = PlayerBuilding.Contract;
            if (contract != null)
            {
                buildingWrapper.complexBuilding.FillContractDecors(contract.GetProgress(),
                    contract.JobEntity.GetRandomDecor());
            }
        }

        void UpdateBarterContract()
        {
            PlayerContract contract = this.PlayerBuilding.Contract;
            if (contract == null)
                return;
            contract.GetProgress();
        }

        /// <summary>
        /// Moves attachPoint to the top of the building. Example: bounds centered at y 3 with
        /// extent 3 give y 6. With a hover object shown, IconOffset is added and then 8 more, so a
        /// zero offset gives 14. The result is never below 5. It returns early, leaving
        /// isDirtyBounds set, when there is no attach point or wrapper, or when the bounds have
        /// zero size.
        /// </summary>
        [ContextMenu("Update Hover Point")]
        public void UpdateHoverPoint()
        {
            if (attachPoint == null)
                return;

            if (BuildingWrapper == null)
                return;
            // Bounds cached on the wrapper are used before the collider-based GetBounds.
            Bounds bounds = BuildingWrapper.objectWithBounds.HasValue
                ? BuildingWrapper.objectWithBounds.Value
                : GetBounds();
            if (bounds.size == Vector3.zero)
                return;
            Vector3 center = bounds.center;
            center.y += bounds.extents.y;
            if (hoverControl && hoverControl.HoverObject != null)
            {
                center += BuildingEntity.IconOffset;
                center.y += 8f;
            }

            center.y = Math.Max(center.y, 5f);
            attachPoint.position = center;
            isDirtyBounds = false;
        }

        /// <summary>
        /// Loads the extra texture that some hover types need. The ContractCreator case asks
        /// AvatarService for the contract creator's avatar, and OnHoverIconLoadComplete applies it
        /// when loaded.
        /// </summary>
        public void UpdateWorkerHoverTexture()
        {

            if (!hoverControl || !hoverControl.HoverObject)
                return;
            var hoverType = hoverControl.HoverType;

            switch (hoverType)
            {
                case HoverType.Worker:
                    {
                        PlayerInventory inventory = Player.Inventory;
                        var build = PlayerBuilding.GetBuilding();
                        foreach (var itemCount in build.RequireItems)
                        {
                            if (inventory.Count(itemCount) >= itemCount.Count) continue;
                            break;
                        }
                    }
                    break;
                case HoverType.ContractCreator:
                    var contract = PlayerBuilding.Contract;
                    if (contract == null)
                        return;
                    AvatarService.GetContractCreatorAvatar(contract, OnHoverIconLoadComplete);
                    break;
            }
        }

        /// <summary>
        /// Filters ResolveHoverType for display. A global block ticket hides everything, and Road,
        /// Clock and Worker are never displayed. During Build or ConstructionPreview HUD layouts,
        /// the selected control returns immediately, skipping the edit-mode and HideHover checks.
        /// In edit mode only Road would survive, and otherwise HideHover can still hide the icon.
        /// </summary>
        public HoverType GetHoverToDisplay()
        {
            if (GameTickets.BlockConstructionHovers.HasActive()) return HoverType.None;
            var hover = ResolveHoverType();

            switch (hover)
            {
                case HoverType.Road:
                case HoverType.Clock:
                case HoverType.Worker:
                    hover = HoverType.None;
                    break;
            }

            var window = WindowService.HUDWindow;
            if (window.GetVisible())
            {
                switch (window.Layout)
                {
                    case HUDWindow.Layout.Build:
                    case HUDWindow.Layout.ConstructionPreview:
                        if (Selection == this)
                            return hover;
                        break;
                }
            }

            if (editorService != null && editorService.InEditMode)
                return hover == HoverType.Road ? HoverType.Road : HoverType.None;

            if (HideHover()) return HoverType.None;
            return hover;
        }

        /// <summary>
        /// Rules in priority order. HideHoverWhileInFocus always hides. A focused control always
        /// shows. Otherwise the icon is hidden only when the building's contract job is
        /// reproducible.
        /// </summary>
        bool HideHover()
        {
            if (HideHoverWhileInFocus) return true;
            if (Focuser.IsFocused) return false;
            if (PlayerBuilding == null) return false;
            if (!PlayerBuilding.HasContract()) return false;
            if (PlayerBuilding.Contract.JobEntity == null) return false;
            if (PlayerBuilding.Contract.JobEntity.IsReproducible())
                return true;
            return false;
        }

        /// <summary>
        /// Picks the icon the building's state calls for, checking in priority order: open, then
        /// advance, then resource, then money. A missing building, or one tagged BROKEN or LOCKED,
        /// gets None.
        /// </summary>
        public HoverType ResolveHoverType()
        {
            if (PlayerBuilding == null)
                return HoverType.None;

            if (TagUtility.HasTag(PlayerBuilding.GetBuilding(), GameTags.BROKEN, GameTags.LOCKED))
                return HoverType.None;

            // An Open icon still becomes None if the contract finished by boosting, the player may
            // not open the building, or its territory is locked.
            if (WantOpenHover())
            {
                PlayerContract contract = PlayerBuilding.Contract;
                if (contract != null && contract.FinishedByBoosting)
                    return HoverType.None;
                if (!PlayerBuilding.CanOpenByPlayer())
                    return HoverType.None;
                PlayerCity city = GameService.ActivePlayer.City;
                bool territoryUnlocked = city.Map.IsTerritoryUnlocked(BuildingObject);
                return territoryUnlocked ? HoverType.Open : HoverType.None;
            }

            if (WantAdvanceHover())
                return HoverType.Advance;

            if (WantResourceHover())
                return WantedResourceHover();

            // For a job with a production item, reproducible jobs show nothing and other jobs show
            // the GameEntity icon. Otherwise the contract's main outcome picks Coins when it is
            // the Coins entity and Money for anything else.
            if (WantMoneyHover())
            {
                if ((PlayerBuilding.Contract.JobEntity != null))
                {
                    if (PlayerBuilding.Contract.JobEntity.HasProductionItem())
                    {
                        return PlayerBuilding.Contract.JobEntity.IsReproducible() ? HoverType.None : HoverType.GameEntity;
                    }
                }

                GameEntityCount mainOutcome = PlayerBuilding.Contract.GetMainOutcome(true);
                return mainOutcome.entity.Equals(GameEntity.Coins) ? HoverType.Coins : HoverType.Money;
            }

            return HoverType.None;
        }

        /// <summary>
        /// Lets the drop control collect whatever it still holds. OnDestroy calls this without
        /// animation.
        /// </summary>
        public void Collect(bool animate)
        {
            if (dropControl != null)
                dropControl.Collect(animate);
        }

        /// <summary>
        /// Collects a ready Income or MaterialIncome contract and returns whether it was collected.
        /// A negative CanDeposit state shows the deposit-more-items window, returns false and
        /// leaves the contract queued. On success the contract is dequeued. The contract animation
        /// stops if no active contract remains, and follow-up work may run: a floor is added for
        /// destruction jobs, or an autocontract building relaunches its job. Even when that
        /// follow-up fails, the result is true, because the collection has already happened.
        /// </summary>
        public bool CollectMoney(bool silent = false)
        {
            PlayerContract contract = PlayerBuilding.Contract;
            if (contract == null || !contract.view.IsReadyView) return false;
            switch (contract.Purpose)
            {
                case ContractType.Income:
                case ContractType.MaterialIncome:
                    break;
                default:
                    return false;
            }

            // Filled only in Main and CityVisit. In any other view mode nothing is dropped or
            // deposited, but the contract is still dequeued below.
            List<DropContent> dropContentList = new List<DropContent>();
            switch (ViewMode)
            {
                case GameViewMode.Main:
                case GameViewMode.CityVisit:
                    // Production-item contracts are handed to a flow focus instead. The method
                    // returns true here without depositing or dequeuing.
                    if (contract.ProductionItem != null)
                    {
                        FlowItemContractCollection flow = new FlowItemContractCollection(this.PlayerBuilding);
                        Focuser.AssignFlowFocus(flow, false, 0f);
                        return true;
                    }
                    else
                    {
                        // The outcome is collected into a pooled array, which the using block
                        // releases once it has been turned into drop contents.
                        using (DynamicArray<GameEntityTransfer> dest = DynamicArray<GameEntityTransfer>.Lazy.Get())
                        {
                            contract.GetOutcome(dest);
                            DropContent.GetDropContentData(dest, dropContentList);
                        }
                    }
                    break;
            }
            // Extern contracts deposit through GameService.Active.PlayerService. Local ones use
            // the active view's player service and also advance quests.
            if (contract.IsExtern())
            {
                var playerService = GameService.Active.PlayerService;
                GameEntityTransfer failInfo;
                var state = contract.CanDeposit(playerService.Player, out failInfo);
                if (state < 0)
                {
                    WindowService.ShowDepositMoreItemsWindow(playerService.Player, contract, failInfo);
                    return false;
                }
                // silent only skips the drop visuals. The deposits below happen either way.
                if (!silent)
                    dropControl.Drop(dropContentList, null, contract.FinishedByBoosting);
                foreach (DropContent dropContent in dropContentList)
                    playerService.Deposit(dropContent, GameTransferGenesis.Dropping, false);
            }
            else
            {
                var playerService = GameService.Active.View.ActiveView.PlayerService;
                GameEntityTransfer failInfo;
                var state = contract.CanDeposit(playerService.Player, out failInfo);
                if (state < 0)
                {
                    WindowService.ShowDepositMoreItemsWindow(playerService.Player, contract, failInfo);
                    return false;
                }
                if (!silent)
                    dropControl.Drop(dropContentList, null, contract.FinishedByBoosting);
                foreach (var dropContent in dropContentList)
                    playerService.Deposit(dropContent, GameTransferGenesis.Dropping, false);
                AdvanceContractQuest(contract);
            }

            PlayerBuilding.contractQueue.Dequeue();

            // The contract animation stops only when the queue has no active contract left.
            if (PlayerBuilding.contractQueue.GetActiveContract() == null)
            {
                this.BuildingWrapper.ClearAnimationQueue();
                buildingWrapper.StopContractAnimation();
            }

            var destructionRefuseJob = this.PlayerBuilding.GetDestructionJobFromAutoDestructionBuilding();
            // A building with a destruction job and exactly one floor is grown to two floors by a
            // change request on the wrapper.
            if (destructionRefuseJob != null && this.PlayerBuilding.Layout.GetFloors() == 1)
            {
                BuildingRequest request = this.BuildingWrapper.CreateRequest();
                request.floors = this.PlayerBuilding.Layout.GetFloors() + 1;
                this.BuildingWrapper.complexBuilding.Change(request);
            }

            // Autocontract buildings without a destruction job restart work at once. The first job
            // id is launched at ContractMaxLevel through the context window, and if that launch
            // succeeds a commerce contract of 1 is launched as well. Any failed step just ends
            // with true.
            if (this.BuildingEntity.IsAutocontractBuilding() && destructionRefuseJob == null)
            {
                if (!this.PlayerBuilding.Building.HasContractJobs())
                    return true;
                if (this.BuildingEntity.jobs.Count > 0)
                {
                    int jobId = this.BuildingEntity.jobs.FirstOrDefault();
                    Brineria.Game.Jobs.JobEntity jobEntity = GameData.Jobs.GetByID(jobId);

                    ContextWindow window = ContextWindow.Mono;

                    PlayerContract createContract = window.CreateContract(this.PlayerBuilding, this.PlayerBuilding.ContractMaxLevel, jobEntity);
                    if (createContract == null)
                        return true;

                    bool contractPossible = window.CanLaunchContract(createContract);
                    if (!contractPossible)
                    {
                        return true;
                    }

                    int contractState = window.LaunchContract(this.PlayerBuilding, createContract);
                    if (contractState < 0)
                    {
                        return true;
                    }
                    PlayerCommerceService service = lazyCommerce.Service;
                    PlayerContract commerceContract = service.CreateContract(this.PlayerBuilding, 1);
                    if (service.CanLaunchContract(commerceContract) >= 0)
                    {
                        service.LaunchContract(commerceContract);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reports the collection to the quest system. The construction action is always reported.
        /// Job completion, crop or craft production and tree collection are added only when the
        /// contract has the matching job and production item.
        /// </summary>
        void AdvanceContractQuest(PlayerContract contract)
        {
            QuestService.Advance(ConstructionAdvanceData.FromBuilding(this.buildingObject, ConstractionAction.CollectContractReward));

            if (contract == null) return;

            if (contract.JobEntity != null)
            {
                QuestService.Advance(JobAdvanceData.Complete(contract.JobEntity, 1));

                var productionItem = contract.JobEntity.GetProductionItem();
                if (productionItem != null)
                {
                    if (contract.IsCropContract)
                        QuestService.Advance(InventoryAdvanceData.ProduceCrop(productionItem.Reward.entity, 1));
                    else if (contract.IsCraftContract)
                        QuestService.Advance(InventoryAdvanceData.ProduceItem(productionItem.Reward.entity, 1));

                    if (BuildingEntity.IsTreeBuilding())
                        QuestService.Advance(JobAdvanceData.CollectItemFromTree(productionItem.Reward.entity, 1));
                }
            }
        }


        /// <summary>
        /// Collects a ready Material-category contract and returns false only when there is no
        /// contract or its view is not ready. The building's collect drops (or an empty list with
        /// capacity 2) are extended with the contract money and the produced material amount for
        /// the contract level. The items are then deposited (silent) or dropped, and the contract
        /// is dequeued.
        /// </summary>
        public bool CollectMaterials(int rawMaterialID, bool silent)
        {
            PlayerContract contract = this.PlayerBuilding.Contract;
            if (contract == null)
                return false;
            PlayerGameContract playerGameContract = contract.view;
            if (!playerGameContract.IsReadyView)
                return false;
            List<DropContent> dropItems = this.BuildingEntity.GetDropItems(DropEvent.Collect, true, 8) ?? new List<DropContent>(2);
            dropItems.Add(DropContent.Money(contract.GetMoney()));
            dropItems.Add(DropContent.Material(rawMaterialID, BuildingCalc.GetProducedMaterialIncomeAmount(this.BuildingEntity, contract.Level)));
            // If the active collection intent's item is among these drops, its FinderEntry is
            // cleared.
            CollectionIntent intent = IntentService.Collection;
            var itemCount = intent.Item;
            if (itemCount != null)
            {
                if (dropItems.Exists(x => x.ItemID == itemCount.ItemID))
                    intent.FinderEntry = null;
            }
            var service = GameService.Active.PlayerService;
            if (silent)
            {
                foreach (var dropContent in dropItems)
                    service.Deposit(dropContent, GameTransferGenesis.Dropping, false);
            }
            else
                this.dropControl.Drop(dropItems, null, false);
            // Every control's hover is marked dirty, not only this one's.
            this.PlayerBuilding.contractQueue.Dequeue();
            SetDirtyEveryHover();
            return true;
        }

        /// <summary>
        /// Queues a celebration effect in the window queue. While one is already active or waiting,
        /// further calls are ignored. The entry runs three steps: it raises the HUD and highlight
        /// tickets, closes the contract window and plays the effect and sound, then waits 2
        /// seconds, then drops the tickets. On exit it reopens the HUD and completes the entry.
        /// </summary>
        protected void LaunchEffectInQueue(string effectType)
        {
            if (this.effectQueueObject != null && this.effectQueueObject.State.IsActiveOrInQueue())
                return;

            // Created once and reused on later calls. Delay is 0.1 and Priority is -999.
            if (this.effectQueueObject == null)
                this.effectQueueObject = new GameQueueObject()
                {
                    Delay = 0.1f,
                    Priority = -999
                };

            // The tickets start inactive and are switched on only when the queued work actually
            // runs. Activating them triggers the static watches, which half-hide the HUD and clear
            // building highlights.
            Tickets.Ticket ticket1 = GameTickets.HalfVisibleHUD.Create(false, null);
            Tickets.Ticket ticket2 = GameTickets.BlockConstructionHoverHighlight.Create(false, null);
            this.effectQueueObject.Context = new MultiplyWork()
            {
                (Action) (() =>
                {
                    ticket1.IsActive = true;
                    ticket2.IsActive = true;
                    WindowService.ContractWindow.Close();
                    this.LaunchEffect(effectType);
                    this.PlayFireworkSound();
                }),
                (Func<object>) (() => new WaitForSeconds(2f)),
                (Action) (() =>
                {
                    ticket1.TryDispose();
                    ticket2.TryDispose();
                })
            };
            ((MultiplyWork) this.effectQueueObject.Context).OnExitEvents += (x =>
            {
                WindowService.HUDWindow.Open();
                this.effectQueueObject.Complete();
            });
            // The queue runs the entry by replaying the MultiplyWork stored in Context.
            this.effectQueueObject.Func = x => (x.Context as Routine).Replay();
            WindowSystem.Mono.Queue.Enqueue(this.effectQueueObject);
        }

        /// <summary>
        /// The effect coroutine runs on UnityService.Default rather than on this component. It is
        /// placed at the attach point and lasts 5 seconds.
        /// </summary>
        public void LaunchEffect(string effectEvent)
        {
            UnityService.Default.StartCoroutine(EffectRoutine(effectEvent, this.attachPoint.position, 5f));
        }

        public void LaunchEffect(string effectEvent, Vector3 position, float duration = 5f)
        {
            UnityService.Default.StartCoroutine(EffectRoutine(effectEvent, position, duration));
        }

        public void PlayFireworkSound()
        {
            Services.Get<SoundManager>().PlaySound("atm_fireworks", 1f);
        }

        /// <summary>
        /// Only sets the city lighting for this building's wrapper.
        /// </summary>
        public void LaunchOpenEffect(bool force, CurrencyType currency = CurrencyType.None)
        {
            LightingService.Mono.SetCityLight(this.BuildingWrapper);
        }

        /// <summary>
        /// Wraps the int-returning overload and logs any negative code with the object's hierarchy
        /// path. A result code of 1 means the fallback bounds are returned silently.
        /// </summary>
        public Bounds GetBoundsForCamera()
        {
            Bounds retVal;

            int retCode = GetBoundsForCamera(out retVal);

            if (retCode < 0)
                Debug.LogError(string.Format("Error: {0} while trying to get bounds of object: {1}",
                    retCode,
                    this.GetHierarchy()));

            return retVal;
        }

        /// <summary>
        /// Combines the bounds of the active colliders on the wrapper and on runtime decors of the
        /// complex building's modules. Returns 0 for a non-degenerate union and -1 when this
        /// control is destroyed. Otherwise it returns 1 with the center moved to this transform's
        /// position; if no collider contributed, the size stays zero.
        /// </summary>
        public int GetBoundsForCamera(out Bounds retVal)
        {
            retVal = new Bounds();

            if (!this || transform == null)
            {
                return -1;
            }

            // Counts the bounds merged so far. Encapsulate uses it so that the first bounds
            // replace the default zero-size bounds at the origin instead of stretching them to the
            // origin.
            int count = 0;

            Bounds obj;
            var wrapper = BuildingWrapper;

            if (wrapper != null)
            {
                for (int i = 0; i < wrapper.buildingColliders.TryCount(); i++)
                {
                    var col = wrapper.buildingColliders[i];
                    if (GetObjectBounds(col, out obj))
                    {
                        Encapsulate(ref retVal, obj, count++);
                    }
                }

                if (wrapper.constructionProcessor != null)
                {
                    for (int i = 0; i < wrapper.buildingColliders.TryCount(); i++)
                    {
                        var col = wrapper.buildingColliders[i];
                        if (GetObjectBounds(col, out obj))
                        {
                            Encapsulate(ref retVal, obj, count++);
                        }
                    }
                }

                if (wrapper.complexBuilding != null)
                {
                    for (int i = 0; i < wrapper.complexBuilding.modules.Count; i++)
                    {
                        var module = wrapper.complexBuilding.modules[i];

                        var decors = module.decors;

                        for (int j = 0; j < decors.Count; j++)
                        {
                            var decor = decors[j];
                            var runtime = decor.RuntimeDecor;
                            if (runtime == null)
                                continue;

                            for (int k = 0; k < runtime.colliders.Length; ++k)
                            {
                                Collider col = runtime.colliders[k];
                                if (GetObjectBounds(col, out obj))
                                {
                                    Encapsulate(ref retVal, obj, count++);
                                }
                            }
                        }
                    }
                }
            }


            // A union that collapses to a point (within 1e-06) is treated as no result and falls
            // through to the fallback.
            if (count > 0)
            {
                if (!retVal.IsPoint(1e-06f))
                    return 0;
            }

            retVal.center = transform.position;
            return 1;
        }

        /// <summary>
        /// Replaces bounds when count is 0 and grows them otherwise. Example: merging
        /// (0,0,0)-(2,2,2) into (4,0,0)-(6,2,2) gives a box centered at (3,1,1) with size (6,2,2).
        /// </summary>
        static void Encapsulate(ref Bounds bounds, Bounds other, int count)
        {
            if (count > 0)
                bounds.Encapsulate(other);
            else
                bounds = other;
        }

        /// <summary>
        /// Returns false for a null or inactive collider, or for bounds that are a point. In the
        /// point case bounds still holds the collider's bounds.
        /// </summary>
        protected static bool GetObjectBounds(Collider instance, out Bounds bounds)
        {
            bounds = new Bounds();

            if (instance == null)
                return false;

            if (!UnityTools.GetActive(instance.gameObject))
                return false;

            bounds = instance.bounds;

            return !bounds.IsPoint(1e-06f);
        }

        public Bounds GetBounds()
        {
            return GetBoundsForCamera();
        }

        /// <summary>
        /// Reacts to the building's current state. Money, Advance and the four resource hovers
        /// start the cyan blink hint and focus. Worker opens the flow finder for flow buildings, or
        /// the context window. Open without a base opens the finder when required base items are
        /// missing, and the context window otherwise. None, Contract and Clock open the context
        /// window. Road does nothing, and any other value, such as Coins or GameEntity, is logged
        /// as an exception.
        /// </summary>
        public void Help()
        {
            switch (this.ResolveHoverType())
            {
                case HoverType.Money:
                case HoverType.Advance:
                case HoverType.Wood:
                case HoverType.Ore:
                case HoverType.Oil:
                case HoverType.Corn:
                    this.ConstructionClickHelp();
                    break;
                case HoverType.Road:
                    break;
                case HoverType.Worker:
                    {
                        if (Game.AI.BuildingOpeningFlowService.IsFlowBuilding(this.PlayerBuilding))
                        {
                            Brineria.Game.AI.AITools.OpenFlowFinderWindow();
                        }
                        else
                        {
                            this.OpenContextWindow();
                        }
                        break;
                    }
                case HoverType.Open:
                    {
                        if (!this.PlayerBuilding.HasBase)
                        {
                            List<ItemCount> requieredItems = this.BuildingEntity.RequireItems;
                            if (requieredItems != null && requieredItems.Count > 0
                                && !ContractService.HasBaseOpenItems(this.PlayerBuilding))
                            {
                                Brineria.Game.AI.AITools.OpenFlowFinderWindow();
                                break;
                            }
                        }
                        this.OpenContextWindow();
                        break;
                    }
                case HoverType.None:
                case HoverType.Contract:
                case HoverType.Clock:
                    this.OpenContextWindow();
                    break;
                default:
                    Debug.LogException(new ArgumentOutOfRangeException());
                    break;
            }
        }

        /// <summary>
        /// Returns false when there is no contract window. Otherwise it points the window at this
        /// building before focusing it and returns the result of Focus.
        /// </summary>
        bool OpenContextWindow()
        {
            var window = WindowService.ContractWindow;
            if (window == null)
                return false;
            window.Data.SetConstruction(this.PlayerBuilding);
            return window.Focus();
        }

        public void StopHint()
        {
            if (activeHelpRoutine == null)
                return;
            activeHelpRoutine.Stop();
            activeHelpRoutine = null;
        }

        /// <summary>
        /// Makes this control's blink the single active hint, stopping any other control's hint
        /// first, then replays it and focuses with the flag true.
        /// </summary>
        protected void ConstructionClickHelp()
        {
            if (activeHelpRoutine != null)
                activeHelpRoutine.Stop();
            activeHelpRoutine = this.clickHelpRoutine;
            activeHelpRoutine.Replay();
            this.Focuser.Focus(true);
        }

        /// <summary>
        /// Runs before Init, because Init needs disposable and the routines already set up. It
        /// registers the control in Registry at once, so static broadcasts include it even before
        /// its building is known.
        /// </summary>
        protected virtual void Awake()
        {
            // Initial capacity 8 for the subscriptions added by DoInit, Start and ListenContract.
            disposable = new System.Reactive.Disposables.CompositeDisposable(8);

            Registry.Add(this);

            scheduler = new UnityRoutineScheduler(this);
            
            // The hint blinks cyan (arguments 1 and int.MaxValue), then holds for 7 seconds before
            // the routine ends.
            clickHelpRoutine = new MultiplyWork()
            {
                (Func<object>) (() =>
                {
                    HighlightService.Blink(this.gameObject, Color.cyan, 1, int.MaxValue);
                    return new WaitForSeconds(7f);
                })
            };
            // Wrapped as a proxy so that OnAnyClick can check IsAlive and replay the same bounce.
            clickRoutine = OnClickRoutine().AsProxy();
            waitDoubleClickRoutine = new MultiplyWork()
            {
                (Func<object>) (() => new WaitForSeconds(0.2f)),
                (Action) (() => OnUIClick())
            };
        }

        /// <summary>
        /// Runs as a coroutine, waiting a frame at a time until Init has supplied a building with
        /// an entity. It then sets up the contract, adds watches on open state and edit mode, and
        /// plays any delayed drops for this building.
        /// </summary>
        protected virtual IEnumerator Start()
        {
            while (this.PlayerBuilding == null)
            {
                yield return null;
            }


            ContractService.InitContract(this.PlayerBuilding);

            disposable.Add(
                PlayerObjectExtensions.IsOpen(this.PlayerBuilding, OnIsOpenChanged, false)
                );

            // Buildings without a base start listening to contracts only when they open; see
            // OnIsOpenChanged.
            if (this.PlayerBuilding.HasBase)
            {
                ListenContract();
            }

            hoverControl.EventTrace += OnHoverEventTrace;

            disposable.Add(
                                SceneBuildingEditorWatch.InEditMode(editorService, OnEditModeChange, false)
                        );

            SetDirtyHover();

            // Drops stored before this control existed are played once and then removed, so a
            // later Start cannot play them again.
            List<DropContent> contents;
            if (DelayContent.TryGetValue(PlayerBuilding.ID, out contents))
            {
                dropControl.Drop(contents);
                DelayContent.Remove(PlayerBuilding.ID);
            }
        }

        /// <summary>
        /// Adds the contract watches once. The ready watch must exist before the Contract watch,
        /// because OnContractChanged writes its Subject.
        /// </summary>
        void ListenContract()
        {
            if (isContractListening)
                return;
            isContractListening = true;
            var playerBuilding = this.PlayerBuilding;
            ContractService.InitContract(this.PlayerBuilding);
            disposable.Add(
                contractReadyWatch = TimeContractExtensions.IsReady(null, OnContractReady, false)
                );

            disposable.Add(
                                PlayerObjectExtensions.Contract(playerBuilding, OnContractChanged, true)
                        );

            disposable.Add(
                                PlayerObjectExtensions.Floors(playerBuilding, OnFloorsChanged, false)
                        );
        }

        /// <summary>
        /// Consumes the dirty flags and runs the per-frame contract updates. The hover runs first,
        /// so a bounds flag raised while it runs, if raised synchronously, is applied in this same
        /// call.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (isDirtyHover)
                UpdateHover();

            if (isDirtyBounds)
                UpdateHoverPoint();

            if (hasContractJob)
            {
                UpdateContractJobDecorStates();
            }

            if (hasSaleContract)
            {
                UpdateBarterContract();
            }
        }

        /// <summary>
        /// An IMGUI panel 100 pixels wide at the right edge, starting 50 pixels below mid-screen,
        /// drawn only while this control is focused. It exposes the decor and NPC spawn helpers
        /// below. Spawn buttons appear only when no spawned humanoids are tracked; otherwise a
        /// single Despawn button is shown.
        /// </summary>
        protected void RightBarUI()
        {
            if (focuser == null || !focuser.IsFocused)
                return;

            GUILayout.BeginArea(new Rect(Screen.width - 100, Screen.height / 2f + 50, 100, 500));

            GUILayout.BeginVertical();

            if (GUILayout.Button("Fix all"))
            {
                CheatFixDecors();
            }

            if (GUILayout.Button("Break all"))
            {
                CheatBreakDecors();
            }

            if (GUILayout.Button("Toggle all"))
            {
                CheatToggleDecors();
            }

            if (actionHumanoids.IsNullOrEmpty())
            {
                if (GUILayout.Button("Break &\nSpawn all"))
                {
                    CheatBreakDecors();
                    CheatSpawnAll();
                }

                if (GUILayout.Button("Spawn all"))
                {
                    CheatSpawnAll();
                }
            }
            else
            {
                if (GUILayout.Button("Despawn all"))
                {
                    CheatDespawnAll();
                }
            }

            GUILayout.EndVertical();
            GUILayout.EndArea();
        }

        /// <summary>
        /// Toggle adds 1 to each decor's current state index, Fix sets index 0 and Break sets index
        /// 1.
        /// </summary>
        public void CheatToggleDecors()
        {
            CheatSwitchDecorsState(1, true);
        }

        public void CheatFixDecors()
        {
            CheatSwitchDecorsState(0);
        }

        public void CheatBreakDecors()
        {
            CheatSwitchDecorsState(1);
        }

        /// <summary>
        /// Sets every decor of the complex building to state, or to its current index plus state
        /// when relative. Decors that have a runtime job in DecorManager get their waypoints
        /// rebuilt to match the new state.
        /// </summary>
        public void CheatSwitchDecorsState(int state, bool relative = false)
        {
            var decors = this.buildingWrapper.complexBuilding.Decors.GetEnumerator();
            while (decors.MoveNext())
            {
                var decor = decors.Current;
                decor.SwitchState(relative ? decor.CurrentStateIndex + state : state);
                var runtimeJob = DecorManager.Mono.GetJob(decor, null);
                if (runtimeJob != null)
                {
                    decor.ReinstantiateWaypoints();
                }
            }
        }

        /// <summary>
        /// NPCs placed by CheatSpawnAll. It is null or empty when none are tracked, and RightBarUI
        /// checks that to choose its buttons.
        /// </summary>
        private List<NPCWandererBehaviour> actionHumanoids;

        /// <summary>
        /// Fills the building's free interaction waypoints on the pedestrian layer with NPCs
        /// playing their interaction. Existing spawns are removed first. With chance below 1, each
        /// waypoint is kept with that probability; for example, 0.3 fills about 30% of them.
        /// </summary>
        public void CheatSpawnAll(float chance = 1f)
        {
            CheatDespawnAll();
            actionHumanoids = new List<NPCWandererBehaviour>();

            var viewManager = Services.Get<NpcViewManager>();
            // If no view manager exists, the method returns with an empty list, so nothing needs
            // to be despawned later.
            if (viewManager == null)
                return;
            
            var buildingWaypoints = Services.Get<WaypointManager>().GetBuildingWaypoints(BuildingObject);
            if (buildingWaypoints == null)
            {
                Debug.LogError("Can't find waypoints in WPManager for building: " + BuildingObject.PlayerBuildingEntity);
                return;
            }

            var waypoints = buildingWaypoints.GetWaypoints(WaypointsLayerCode.Pedestrian);
            var manager = Services.Get<NpcViewManager>();

            foreach (var waypoint in waypoints)
            {
                // Skips waypoints with no interaction and busy ones, and in groups keeps only the
                // group owner, so one NPC serves a group.
                if (!waypoint.HasInteraction || waypoint.Busy || (waypoint.IsInGroup && !waypoint.IsGroupOwner))
                    continue;
                if (chance < 1f && UnityEngine.Random.value > chance)
                    continue;
                var newViewSettings = manager.SpawnRequiredView(waypoint.Interaction);
                if (newViewSettings == null)
                    continue;
                var model = newViewSettings.Model;
                if (model == null)
                    continue;
                var engine = model.GetComponent<NPCEngine>();
                if (engine == null)
                    continue;
                // The NPC is placed on the waypoint and its engine stopped, so it stays there
                // instead of wandering.
                engine.TeleportNow(waypoint);
                engine.Stop();
                var humanoid = model.GetComponent<NPCWandererBehaviour>();
                if (humanoid == null)
                    continue;
                humanoid.IsBusy = true;
                humanoid.PlayInteraction(waypoint.Interaction);
                CreatureEquipmentEntity equipment = OutfitParameterGenerator.Mono.GenerateEquipmentItemEntity(waypoint.Interaction);
                List<PeopleItemEntity> peopleItemEntities = OutfitParameterGenerator.Mono.GetPeopleItemEntities(equipment);

                humanoid.view.outfitter.ApplyItems(peopleItemEntities);
                actionHumanoids.Add(humanoid);
                // Marking the waypoint busy and starting the group interaction must be undone by
                // CheatDespawnAll, which frees the waypoint and finishes the group.
                waypoint.Busy = true;
                if (waypoint.Group != null)
                {
                    waypoint.Group.InteractionBegan();
                }
            }
        }

        /// <summary>
        /// Releases each tracked NPC's current waypoint and group, then destroys its object. Null
        /// entries are skipped, and the list is set to null afterwards.
        /// </summary>
        public void CheatDespawnAll()
        {
            if (actionHumanoids.IsNullOrEmpty())
                return;
            foreach (var humanoid in actionHumanoids)
            {
                if (humanoid == null)
                    continue;
                
                var wp = humanoid.Engine != null ? humanoid.Engine.CurrentWaypoint : null;
                if (wp != null)
                {
                    wp.Busy = false;
                    if (wp.Group != null)
                    {
                        wp.Group.InteractionFinished();
                    }
                }
                UnityEngine.Object.Destroy(humanoid.gameObject);
            }
            actionHumanoids.Clear();
            actionHumanoids = null;
        }

        /// <summary>
        /// Because of Conditional, calls to this method are compiled only where PROJECTION_DEBUG_2
        /// is defined. It draws the focused building's screen projection and camera-distance
        /// figures.
        /// </summary>
        [System.Diagnostics.Conditional("PROJECTION_DEBUG_2")]
        protected void ProjectionGUI()
        {
            if (focuser == null || !focuser.IsFocused)
                return;

            GUIStyle guiStyle = new GUIStyle(GUI.skin.box);
            guiStyle.alignment = TextAnchor.UpperLeft;
            guiStyle.clipping = TextClipping.Overflow;

            Camera main = Camera.main;
            CameraControl cameraController = CameraControl.Mono;

            Bounds bounds;
            CameraControl.GetConstructionBounds(buildingObject, out bounds);

            Vector3 center = bounds.center;

            UnityCameraMatrix matrix = main.GetAuxMatrix();
            var corners = DynamicArray<Vector3>.Lazy.Get();
            bounds.GetCornerPoints(corners);
            Projection projection = matrix.GetProjection(corners);
            Rect rect = projection.GetRect();
            Vector2 size = projection.GetView().size;
            float distance = cameraController.GetProjectionDistance(center);
            Vector3 cameraForward = main.transform.forward;
            // The view is re-centered on the point where the camera's forward ray meets a plane
            // through the bounds center facing the camera. If the ray misses the plane, the bounds
            // center is kept.
            Ray ray = new Ray(main.transform.position, cameraForward);
            float enter;
            Plane plane = new Plane(-cameraForward, bounds.center);
            if (plane.Raycast(ray, out enter))
                center = ray.GetPoint(enter);

            matrix.LookAt(center, main.transform.forward);

            projection = matrix.GetProjection(corners);

            Vector2 min, max;
            // Asks for the distances at which the building fills from 25% to 75% of the view
            // height at full width. These are shown as the last line of the box.
            Vector2 minSizes = new Vector2(1f, 0.25f);
            Vector2 maxSizes = new Vector2(1f, 0.75f);
            projection.GetDistancesToProjectBySizes(minSizes, maxSizes, out min, out max);

            StringBuilder sb = StringBuilderPool.Lazy.Get();
            sb.AppendFormat("X: {0:F0} Y: {1:F0}\n", rect.x, rect.y);
            sb.AppendFormat("W: {0:F0} H: {1:F0}\n", rect.width, rect.height);
            sb.AppendFormat("W: {0:P0} H: {1:P0}\n", size.x, size.y);
            sb.AppendFormat("D: {0:F2}\n", distance);
            sb.AppendFormat("Y: [{0:P0}; {1:P0}]\n", minSizes.y, maxSizes.y);
            sb.AppendFormat("D: [{0:F2}; {1:F2}]\n", min.y, max.y);
            GUI.Box(rect, ObjectPoolCollections.LazyTextReturn(sb), guiStyle);

            // The pooled corner array is returned only after both projections have used it.
            DynamicArray<Vector3>.Lazy.Return(ref corners);
        }

        protected void OnEnable()
        {
            BuildingViewEvent.ENABLED.Emit<IStore<PlayerBuilding>>(this);
        }

        protected void OnDisable()
        {
            BuildingViewEvent.DISABLED.Emit<IStore<PlayerBuilding>>(this);
        }

        /// <summary>
        /// Pending drops are collected without animation before the subscriptions are disposed.
        /// Removing the control from Registry stops static lookups from finding it.
        /// </summary>
        protected virtual void OnDestroy()
        {
            Collect(false);

            if (disposable != null)
                disposable.Dispose();

            Registry.Remove(this);
        }
        /// <summary>
        /// After focus is lost, the hover can show again, and the attach point is recomputed.
        /// </summary>
        public void OnLostFocus()
        {
            HideHoverWhileInFocus = false;
            SetDirtyBounds();
        }
        protected bool CanHaveContract()
        {
            BuildingEntity building = this.BuildingEntity;
            return building != null && building.CanHaveContract();
        }

        protected bool WantRoad()
        {
            BuildingEntity building = this.BuildingEntity;
            return building != null && building.RequireRoad;
        }

        protected bool HasRoad()
        {
            return this.buildingObject.NearRoad;
        }

        /// <summary>
        /// Creates the "[Icons]" child. Its y is the bounds center plus extents plus 4, but never
        /// below 5; for example, center y 0 and extent 0.5 give 4.5, which becomes 5. A bounds
        /// center of exactly zero is replaced by the building's movement center point first.
        /// </summary>
        protected GameObject CreateAttachPoint()
        {
            var bounds = GetBounds();
            var hoverPointGO = new GameObject("[Icons]");
            var hoverPoint = hoverPointGO.transform;
            hoverPoint.parent = this.transform;
            hoverPoint.localPosition = Vector3.zero;

            if (bounds.center == Vector3.zero)
            {
                bounds.center = buildingObject.BuildingMovementResult.CenterPoint;
            }

            Vector3 v = bounds.center + new Vector3(0, bounds.extents.y + 4, 0);
            v.y = Math.Max(v.y, 5);
            hoverPoint.position = v;
            return hoverPointGO;
        }

        /// <summary>
        /// Grid errors suppress the road hint. Otherwise it is wanted when the building needs a
        /// road and is not near one.
        /// </summary>
        protected bool WantRoadHover()
        {
            var gridManager = Services.Get<GridManager>();
            if (gridManager != null && gridManager.ErrorsInGrid)
            {
                return false;
            }

            return WantRoad() && !HasRoad();
        }

        /// <summary>
        /// Requires an open, contract-capable, non-Material building without a contract. In Visit
        /// mode the player must also be able to hold one more commerce contract with the visited
        /// player.
        /// </summary>
        protected bool WantContractHover()
        {
            bool contractHover = !PlayerBuilding.HasContract()
                                 && PlayerBuilding.IsOpen
                                 && CanHaveContract()
                                 &&
                                 (BuildingEntity.Category != CityBuilder.Buildings.Data.BuildingClass.Material)
                                 && BuildingEntity.CanHaveContract();
            if (this.ViewMode == GameViewMode.Visit)
            {
                Player player = GameService.Active.Player;
                Player visitedPlayer = GameService.Active.View.ActiveView.Player;
                contractHover &= player.Commerce.CanHaveMoreContractsWith(visitedPlayer, 1);
            }
            return contractHover;
        }

        /// <summary>
        /// Only ContractHouse buildings qualify, and only with a complete Income or MaterialIncome
        /// contract that has no production item. In Visit, which is checked on the stored viewMode
        /// field and not on ViewMode, the player must also be the contract's creator.
        /// </summary>
        protected bool WantMoneyHover()
        {
            switch (this.PlayerBuilding.GetBuilding().Category)
            {
                case CityBuilder.Buildings.Data.BuildingClass.ContractHouse:
                    PlayerContract playerContract = this.PlayerBuilding.Contract;
                    bool wantMoneyHover = playerContract != null && playerContract.IsComplete();
                    if (!wantMoneyHover)
                        return false;
                    if (playerContract.ProductionItem != null)
                        return false;
                    switch (playerContract.Purpose)
                    {
                        case ContractType.Income:
                        case ContractType.MaterialIncome:
                            break;
                        default:
                            return false;
                    }
                    if (this.viewMode == GameViewMode.Visit)
                    {
                        PlayerContract contract = this.PlayerBuilding.Contract;
                        Player player = GameService.Active.Player;
                        wantMoneyHover &= contract.HasCreator(player.ID);
                    }
                    return wantMoneyHover;
                default:
                    return false;
            }
        }

        protected bool WantResourceHover()
        {
            PlayerContract playerContract = this.PlayerBuilding.Contract;
            return this.BuildingEntity.Category == CityBuilder.Buildings.Data.BuildingClass.Material && playerContract != null && playerContract.IsComplete();
        }

        /// <summary>
        /// A produced material with ID 0 maps to Money. Any other ID is mapped to its resource
        /// hover by RawMaterialHelper.
        /// </summary>
        protected HoverType WantedResourceHover()
        {
            GameEntity producedMaterial = BuildingCalc.GetProducedMaterial(this.BuildingEntity);
            return producedMaterial.ID == 0 ? HoverType.Money : RawMaterialHelper.ResourceTypeToHover(producedMaterial.ID);
        }

        protected bool WantClockHover()
        {
            if (this.PlayerBuilding.IsOpen)
                return false;
            return this.PlayerBuilding.IsUnderConstruction();
        }

        /// <summary>
        /// A worker icon is wanted only for a building with no base that is neither open nor under
        /// construction, has its minimum floors, and is not yet supplied with its base open items.
        /// </summary>
        protected bool WantWorkerIcon()
        {
            if (this.PlayerBuilding.HasBase)
                return false;
            if (this.PlayerBuilding.IsOpen)
                return false;
            if (this.PlayerBuilding.IsUnderConstruction())
                return false;
            if (!this.PlayerBuilding.HasMinFloors())
                return false;

            if (ContractService.HasBaseOpenItems(this.PlayerBuilding))
                return false;

            return true;
        }

        /// <summary>
        /// Recreation buildings never get the Open icon. Others get it once they are closed, not
        /// under construction, and have their minimum floors.
        /// </summary>
        protected bool WantOpenHover()
        {
            PlayerBuilding playerBuilding = this.PlayerBuilding;
            BuildingEntity building = playerBuilding.Building;
            switch (building.Category)
            {
                case CityBuilder.Buildings.Data.BuildingClass.Recreation:
                    return false;
                default:
                    if (playerBuilding.IsOpen)
                        return false;
                    if (playerBuilding.IsUnderConstruction())
                        return false;
                    if (!playerBuilding.HasMinFloors())
                        return false;
                    return true;
            }
        }

        /// <summary>
        /// Wanted when a closed building without a base has a running, complete construction
        /// contract.
        /// </summary>
        protected bool WantAdvanceHover()
        {
            PlayerBuilding playerBuilding = this.PlayerBuilding;
            if (playerBuilding.IsOpen)
                return false;
            if (playerBuilding.HasBase)
                return false;
            if (playerBuilding.Contract == null)
                return false;
            if (!playerBuilding.Contract.view.Data.IsRunning)
                return false;
            if (!playerBuilding.Contract.IsConstructionContract())
                return false;
            return playerBuilding.Contract.IsComplete();
        }

        /// <summary>
        /// True when the contract was not created by the current player. Main, CityVisit and Visit
        /// all apply the same test, and other view modes return false.
        /// </summary>
        protected bool WantContractCreatorHover()
        {
            Player player = GameService.Active.Player;
            PlayerContract contract = this.PlayerBuilding.Contract;
            if (contract == null)
                return false;
            switch (this.ViewMode)
            {
                case GameViewMode.Main:
                case GameViewMode.CityVisit:
                    if (contract.HasCreator(player.ID))
                        return false;
                    break;
                case GameViewMode.Visit:
                    if (contract.HasCreator(player.ID))
                        return false;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Callback from the avatar load. The texture is applied only if the current hover object
        /// is a WorkerHoverIcon; otherwise the mismatch is logged.
        /// </summary>
        void OnHoverIconLoadComplete(Texture2D icon)
        {
            var type = hoverControl.HoverObject as WorkerHoverIcon;
            if (type == null)
            {
                Debug.LogError("Worker icon expected: " + hoverControl.GetHierarchy());
                return;
            }

            type.workerTexture.Material = UITextureMaterials.GetMaterial(icon);
        }

        /// <summary>
        /// Hover-icon events of the listed types go through the same OnUIEventTrace pipeline as
        /// events on the building itself. Other types are dropped.
        /// </summary>
        void OnHoverEventTrace(UIHoverControl source, uGUIEventListener eventTrace)
        {
            var type = eventTrace.GetEventType();
            switch (type)
            {
                case UIEventType.None:
                case UIEventType.Hover:
                case UIEventType.Press:
                case UIEventType.Select:
                case UIEventType.Click:
                case UIEventType.Drag:
                    OnUIEventTrace(eventTrace);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles a click on the floating icon using the freshly resolved hover type. The first
        /// switch runs OnAnyClick for every type except Money, Coins, Open and GameEntity, and the
        /// second runs the type's own action. Open calls OnAnyClick after OnOpenClick, and
        /// GameEntity calls it only when the harvest tool is required. Both dirty flags are set
        /// afterwards because the click may change state.
        /// </summary>
        void OnHoverClick(UIHoverControl source)
        {
            HoverType type = ResolveHoverType();
            switch (type)
            {
                case HoverType.Money:
                case HoverType.Coins:
                case HoverType.Open:
                case HoverType.GameEntity:
                    break;
                default:
                    OnAnyClick();
                    break;
            }

            switch (type)
            {
                case HoverType.Money:
                case HoverType.Coins:
                    OnMoneyClick();
                    break;
                case HoverType.Open:
                    OnOpenClick();
                    OnAnyClick();
                    break;
                case HoverType.Road:
                    OnRoadClick();
                    break;
                case HoverType.Wood:
                case HoverType.Ore:
                case HoverType.Oil:
                case HoverType.Corn:
                    OnMaterialClick(RawMaterialHelper.HoverToResourceType(source.HoverType));
                    break;
                case HoverType.Contract:
                    OnContractClick();
                    break;
                case HoverType.Clock:
                    OnClockClick();
                    break;
                case HoverType.Advance:
                    OnAdvanceClick();
                    break;
                case HoverType.Worker:
                    OnWorkerClick();
                    break;
                case HoverType.GameEntity:
                    if (FieldToolManager.RequireHarversTool(this.PlayerBuilding))
                    {
                        OnAnyClick();
                    }
                    else
                    {
                        OnMoneyClick();
                    }
                    break;
                default:
                    break;
            }

            SetDirtyHover();
            SetDirtyBounds();
        }

        protected virtual void OnHoverOver(UIHoverControl source, bool isOver)
        {
            OnAnyHover(isOver);
        }

        /// <summary>
        /// In Main or CityVisit, switches the HUD to the editor layout in road mode so the player
        /// can connect a road.
        /// </summary>
        void OnRoadClick()
        {
            switch (this.ViewMode)
            {
                case GameViewMode.Main:
                case GameViewMode.CityVisit:
                    IHUDWindow windowService = WindowService.HUDWindow;
                    if (windowService == null)
                        return;
                    windowService.Layout = HUDWindow.Layout.Editor;
                    HUDWindow.Mono.SetMode(HUDWindow.EditMode.Road);
                    break;
            }
        }

        void OnContractClick()
        {
            if (this.BuildingEntity.Category == CityBuilder.Buildings.Data.BuildingClass.Material)
                Debug.Log("This should open a resource contract window");
        }

        /// <summary>
        /// In Main or CityVisit: a collectable contract is collected. Otherwise, if the collection
        /// intent points at this building, the contract window moves to it and takes focus.
        /// Otherwise, if the window already shows this visible building, it is refreshed. In Visit,
        /// only the contract's creator collects, and success marks every hover dirty.
        /// </summary>
        void OnMoneyClick()
        {
            switch (this.ViewMode)
            {
                case GameViewMode.Main:
                case GameViewMode.CityVisit:
                    if (CanCollectContractOnClick())
                    {
                        this.CollectMoney(false);
                        break;
                    }
                    CollectionIntent collection = IntentService.Collection;
                    ItemFinderEntry finderEntry = collection.FinderEntry;
                    if (finderEntry != null && finderEntry.playerBuilding == this.PlayerBuilding)
                    {
                        var contextWindow = WindowService.ContractWindow;
                        if (contextWindow != null)
                        {
                            contextWindow.MoveToConstruction(buildingObject).Data.SetConstruction(this.PlayerBuilding);
                            contextWindow.Focus();
                        }
                        break;
                    }
                    if (WindowService.ContractWindow == null)
                        break;
                    if (WindowService.ContractWindow.Data.Construction != this.PlayerBuilding)
                        break;
                    uGUIElement refreshable = WindowService.ContractWindow as uGUIElement;
                    if (refreshable == null)
                        break;
                    if (!refreshable.Visible)
                        break;
                    refreshable.SetDirty();
                    break;
                case GameViewMode.Visit:
                    var player = GameService.Active.Player;
                    var contract = this.PlayerBuilding.Contract;
                    if (!player.HasSameID(contract.CreatorID))
                    {
                        break;
                    }
                    if (!this.CollectMoney(false))
                        break;
                    SetDirtyEveryHover();
                    break;
            }
        }

        /// <summary>
        /// A contract is collectable on click when it is complete, is not a Build contract, does
        /// not belong to an autocontract building, and has either no job or a job that is not
        /// reproducible.
        /// </summary>
        public bool CanCollectContractOnClick()
        {
            PlayerContract contract = this.PlayerBuilding.Contract;
            if (contract == null)
                return false;
            if (contract.Purpose == ContractType.Build)
                return false;
            bool comp = contract.IsComplete();
            if (!comp)
                return false;
            if (contract.Construction.GetBuilding().IsAutocontractBuilding())
                return false;
            if (contract.JobEntity == null)
                return true;
            if (contract.JobEntity.IsReproducible())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Collects only when the hover's material matches what the building produces and the
        /// building is in the Material category. A mismatch is logged as an error.
        /// </summary>
        void OnMaterialClick(int rawMaterialID)
        {
            if (BuildingCalc.GetProducedMaterial(this.BuildingEntity).ID != rawMaterialID)
            {
                Debug.LogError("Trying to collect MaterialType " + rawMaterialID + " but the building " +
                               this.BuildingEntity.Name + " doesn't produce it.");
            }
            else
            {
                if (this.BuildingEntity.Category != CityBuilder.Buildings.Data.BuildingClass.Material)
                    return;
                this.CollectMaterials(rawMaterialID, false);
            }
        }

        /// <summary>
        /// In Main or CityVisit, advances construction. If that succeeds and no flow is running, it
        /// lights the city and flies the building's city effect resources.
        /// </summary>
        public void OnOpenClick()
        {
            switch (this.ViewMode)
            {
                case GameViewMode.Main:
                case GameViewMode.CityVisit:
                    if (!ContractService.AdvanceConstruction(this.PlayerBuilding))
                        return;
                    if (!buildingObject.HasRunningFlow())
                    {
                        LaunchOpenEffect(false, CurrencyType.None);
                        CityResources resources = this.PlayerBuilding.CalculateCityEffect();
                        FlyResources(resources);
                    }
                    break;
            }
        }

        /// <summary>
        /// Does nothing for empty resources or when the fly window is missing. The origin is the
        /// center of the camera bounds at the time of the call.
        /// </summary>
        public void FlyResources(CityResources resources)
        {
            if (resources.IsEmpty)
                return;
            uGUIFlyingResources flyControl = WindowService.FlyResources;
            if (flyControl == null)
                return;
            DoFlyResources(flyControl, resources,
                BRARIMEX.LiveValue.Create(GetBoundsForCamera().center));
        }

        public void FlyResources(CityResources resources, ILiveValue<Vector3> position)
        {
            if (resources.IsEmpty)
                return;
            uGUIFlyingResources flyControl = WindowService.FlyResources;
            if (flyControl == null)
                return;
            DoFlyResources(flyControl, resources, position);
        }

        private static void DoFlyResources(uGUIFlyingResources flyControl, CityResources resources,
            ILiveValue<Vector3> position)
        {
        }

        /// <summary>
        /// The target is the world point at the center of the products element. Without it, the
        /// target is the screen corner (Screen.width, Screen.height).
        /// </summary>
        private static Vector3 CalculateResourceFlyDestination()
        {
            PlayerPropertiesHUD window = WindowService.PlayerPropertiesHUD;
            RectTransform productsTapPoint = window != null ? window.@_.Products.TryRectTransform() : null;
            if (productsTapPoint != null)
                return productsTapPoint.transform.TransformPoint((Vector3)productsTapPoint.rect.center);
            return new Vector3(Screen.width, Screen.height, 0.0f);
        }

        void OnClockClick()
        {
            this.OnContractClick();
        }

        /// <summary>
        /// After a successful advance, Help re-resolves the hover and reacts to the building's new
        /// state.
        /// </summary>
        void OnAdvanceClick()
        {
            switch (this.ViewMode)
            {
                case GameViewMode.Main:
                case GameViewMode.CityVisit:
                    if (!ContractService.AdvanceConstruction(this.PlayerBuilding))
                        break;
                    this.Help();
                    break;
            }
        }

        void OnWorkerClick()
        {
        }

        void OnContractCreatorClick()
        {
            var people = GameService.Active.Player;
            var contract = this.PlayerBuilding.Contract;

            if (contract.HasCreator(people.ID))
            {
                this.OnContractClick();
            }
        }

        /// <summary>
        /// Generic tap handling. NPCs at this building's spawn points play a fire-and-forget "tap"
        /// action in every view mode, and in Visit mode handling stops there. Otherwise it emits
        /// CLICK and either collects the contract or toggles focus. When the building ends up
        /// focused, it refocuses the flow, plays the tap effect, takes over the selection, cancels
        /// any hint and plays the bounce.
        /// </summary>
        protected virtual void OnAnyClick()
        {
            // The pooled spawn array is returned after the loop, whether or not it held anything.
            var spawnPointsInBuilding = DynamicArray<ISpawnPoint>.Lazy.Get();
            SpawnPointManager.Mono.FillSpawns(PlayerBuilding.ID, spawnPointsInBuilding);

            if (!spawnPointsInBuilding.IsNullOrEmpty())
            {
                foreach (var spawnPoint in spawnPointsInBuilding)
                {
                    RuntimeNpc spawnInstance = spawnPoint.RuntimeNpc;
                    if (spawnInstance == null) continue;
                    spawnInstance.animationPlayer.Queue(new MecanimPlaybackParams{
                        actionType = "tap",
                        fireAndForget = true
                    }).AsPromise();
                }
            }

            DynamicArray<ISpawnPoint>.Lazy.Return(spawnPointsInBuilding);

            switch (this.ViewMode)
            {
                case GameViewMode.Main:
                case GameViewMode.CityVisit:
                    break;
                case GameViewMode.Visit:
                    return;
            }

            BuildingViewEvent.CLICK.Emit<IStore<PlayerBuilding>>(this);

            if (this.CanCollectContractOnClick())
            {
                this.CollectMoney(false);
            }
            else
            {
                // A focused building blurs only when it has no running flow, so a click cannot
                // interrupt a flow.
                if (this.Focuser.IsFocused)
                {
                    if (!Focuser.HasRunningFlow())
                        Focuser.Blur();
                }
                else this.Focuser.Focus();

                if (!this.Focuser.IsFocused)
                    return;

                Focuser.RefocusFlow();

                this.BuildingWrapper.PlayTapEffect(true);

                if (Selection == this)
                    return;

                if (Selection && Selection != this)
                    SetSelection(null);

                // A running hint is disposed. If that hint was this control's own, the selection
                // is cleared first.
                if (activeHelpRoutine != null)
                {
                    if (ReferenceEquals(activeHelpRoutine, this.clickHelpRoutine))
                        Selection = null;
                    activeHelpRoutine.Dispose();
                    activeHelpRoutine = null;
                }

                if (Selection && Selection != this)
                    HighlightService.Blink(this.gameObject, Color.green, 1f, 1);
                // The bounce replays only when it is not already running, so rapid clicks do not
                // stack it.
                if (!this.clickRoutine.IsAlive)
                    this.clickRoutine.Replay();
            }
        }

        /// <summary>
        /// Hover highlight changes are ignored while either the shared or this control's
        /// BlockUIEvents ticket is active.
        /// </summary>
        protected virtual void OnAnyHover(bool isOver)
        {
            bool block = UIBuildingControl.Global.BlockUIEvents.HasActive() || _blockUIEvents.HasActive();
            if (block)
                return;

            UpdateHoverHighlight(isOver);
        }

        public static void DisableHighlight()
        {
            ConfigService.UIConfig.enableHoverHighlight.SetValue(false);
        }
        public static void EnableHighlight()
        {
            ConfigService.UIConfig.enableHoverHighlight.SetValue(null);
        }

        /// <summary>
        /// The selected control is never changed here. Switching the highlight off is never
        /// blocked. Switching it on requires: no highlight-block ticket, highlight enabled in
        /// config, a non-mobile platform, full alpha, no running tween, a visible building, and no
        /// blocker window.
        /// </summary>
        protected virtual void UpdateHoverHighlight(bool isOver)
        {
            if (Selection == this)
                return;
            if (isOver)
            {
                if (GameTickets.BlockConstructionHoverHighlight.HasActive())
                    return;
                if (!ConfigService.UIConfig.CanHoverHighlight)
                    return;
                if (Application.isMobilePlatform)
                    return;

                if (this.Alpha < 1f)
                    return;

                if (this._tweenTickets.HasActive())
                    return;

                if (this.BuildingObject == null || this.BuildingObject.Hidden)
                    return;
                if (WindowService.BlockerWindowVisible())
                    return;
            }

            HighlightService.Highlight(this.gameObject, Color.yellow, isOver);
        }

        protected virtual void OnEnterEditMode()
        {
        }

        /// <summary>
        /// Leaving edit mode may have moved the building or changed its hover, so both are marked
        /// dirty.
        /// </summary>
        protected virtual void OnExitEditMode()
        {
            SetDirtyHover();
            SetDirtyBounds();
        }

        protected virtual void OnContractReady(object source, PropertyChangedEventArgs e)
        {
            SetDirtyHover();
        }

        /// <summary>
        /// Only events for this control's own building are handled. It re-points the ready watch at
        /// the new contract, updates the per-frame flags and the job decors, and replays the
        /// contract animation when time is left and the contract was not finished by boosting.
        /// </summary>
        protected virtual void OnContractChanged(object source, PropertyChangedEventArgs e)
        {
            PlayerBuilding playerBuilding = source as PlayerBuilding;
            if (playerBuilding != this.PlayerBuilding)
            {
                return;
            }

            SetDirtyHover();

            PlayerContract contract = source != null ? playerBuilding.Contract : null;
            this.contractReadyWatch.Subject = contract != null ? contract.view : null;
            this.hasContractJob = contract != null && contract.JobEntity != null;
            this.hasSaleContract = contract != null && contract.sale != null;

            // A sale contract below 10% progress starts the barter-start flow attached to the
            // building.
            if (hasSaleContract && contract != null && contract.GetProgress() < 0.1f)
            {
                FlowBarterContractStart barterContractStart = new FlowBarterContractStart(playerBuilding);
                barterContractStart.AssignToBuilding(false);
            }

            if (hasContractJob)
            {
                InitializeJobContract(contract);
            }
            else
            {
                CompleteJobContract();
            }

            if (contract != null
                && contract.TimeLeft != 0
                && !contract.FinishedByBoosting)
            {
                BuildingWrapper.PlayContractAnimation();
            }
        }

        /// <summary>
        /// Fills the contract decors with the current progress and a random decor from the job. The
        /// same fill repeats each LateUpdate while hasContractJob is set.
        /// </summary>
        void InitializeJobContract(PlayerContract contract)
        {
            BuildingWrapper.complexBuilding.FillContractDecors(contract.GetProgress(),
                contract.JobEntity.GetRandomDecor());
        }

        /// <summary>
        /// Clears the contract decors. It returns quietly when there is no wrapper or no complex
        /// building.
        /// </summary>
        void CompleteJobContract()
        {
            if (BuildingWrapper == null)
                return;

            if (buildingWrapper.complexBuilding == null)
                return;

            BuildingWrapper.complexBuilding.ClearContractDecors(true);
        }

        /// <summary>
        /// Flies the contract's price items from the raw storage to this building. Return codes: -2
        /// when progress is above 0.01, -3 with no job, -4 for a reproducible job, -1 with no raw
        /// storage, 1 when nothing was flown, and 0 once the flights have started.
        /// </summary>
        int FlyResourcesFromStorage(PlayerContract contract)
        {
            if (contract.GetProgress() > 0.01)
                return -2;
            if (contract.JobEntity == null)
                return -3;
            if (contract.JobEntity.IsReproducible())
                return -4;
            IPlacingBuilding rawStorage = BuildingManager.GetRawStorage();
            if (rawStorage == null)
                return -1;
            Vector3 storageCenter = rawStorage.StaticToCenterPoint();
            Bounds storageBounds = rawStorage.BuildingIconManager.GetBoundsForCamera();
            // Icons start above the storage's center, raised by the height of its camera bounds.
            Vector3 center = storageCenter + Vector3.up * storageBounds.size.y;
            DynamicArray<GameEntityCount> prices = DynamicArray<GameEntityCount>.Lazy.Get();
            contract.GetPrice(prices);
            DynamicArray<IPromise> promises = DynamicArray<IPromise>.Lazy.Get();
            DynamicArray<UIWorldObject> objs = DynamicArray<UIWorldObject>.Lazy.Get();
            var priceEnumerator = prices.GetEnumerator();
            while (priceEnumerator.MoveNext())
            {
                GameEntityCount gameEntityCount = priceEnumerator.Current;
                if (gameEntityCount.IsEmpty)
                    continue;

                DropType dropType = DropType.None;
                // Only entities of type 5 get a drop icon, as DropType.Item. Every other entry is
                // skipped.
                if (gameEntityCount.entity.type == 5)
                    dropType = DropType.Item;
                if (dropType == DropType.None)
                    continue;

                UIWorldObject icon = WorldIconPool.GetIcon(UIConfig.GetDropObjectName(dropType));
                if (icon == null)
                    continue;

                // Icons are unparented and scaled with camera distance between 0.5 and 1.5 at
                // factor 0.6. Item icons are then raised to factor 1.5, up to a maximum of 2, and
                // use the item's prefab.
                icon.transform.parent = null;
                ScaleToCamera scaleToCamera = icon.RequireComponent<ScaleToCamera>();
                scaleToCamera.factor = 0.6f;
                scaleToCamera.baseScale = Vector3.one;
                scaleToCamera.minScale = Vector3.one * 0.5f;
                scaleToCamera.maxScale = Vector3.one * 1.5f;
                scaleToCamera.useMinMaxScale = true;
                scaleToCamera.enabled = true;
                if (dropType == DropType.Item)
                {
                    scaleToCamera.factor = 1.5f;
                    scaleToCamera.maxScale = Vector3.one * 2f;
                    ItemEntity byId = GameData.Items.GetByID(gameEntityCount.entity.ID);
                    if (byId != null)
                        icon.UsePrefab(byId.GetPrefabPath());
                }
                icon.transform.position = center;
                icon.SetActive(true);
                promises.Add(icon.FlyToBuilding(this.buildingObject, 2f).AsPromise());
                objs.Add(icon);
            }
            DynamicArray<GameEntityCount>.Lazy.Return(prices);
            // With no flights, the pooled arrays are returned at once. Otherwise they stay alive
            // until every flight promise settles.
            if (promises.Count == 0)
            {
                DynamicArray<UIWorldObject>.Lazy.Return(objs);
                DynamicArray<IPromise>.Lazy.Return(promises);
                return 1;
            }
            // Always runs on success or failure, so each icon is hidden, deactivated and released,
            // and the pools get their arrays back.
            promises.WhenAll().Always(() =>
            {
                for (int index = 0; index < objs.Count; ++index)
                {
                    UIWorldObject uiWorldObject = objs[index];
                    uiWorldObject.SetVisible(false);
                    uiWorldObject.SetActive(false);
                    uiWorldObject.Release();
                }
                DynamicArray<UIWorldObject>.Lazy.Return(objs);
                DynamicArray<IPromise>.Lazy.Return(promises);
            });
            return 0;
        }

        /// <summary>
        /// Plays the ship for a barter contract. Below 10% progress, the building's ship switches
        /// to a fake flow behavior, sails to the contract-destination boat waypoint and fades out.
        /// At progress between 0.9 and 1.1, a ship without a view is spawned at the boat spawn
        /// waypoint.
        /// </summary>
        void InitializeBarterContract()
        {
            PlayerContract barterContract = PlayerBuilding.Contract;
            float progress = barterContract.GetProgress();
            BuildingWaypoints waypoints = WaypointManager.Mono.GetBuildingWaypoints(BuildingObject);
            if (progress < 0.1f)
            {
                RuntimeTransport ship =
                    NpcManager.Mono.GetRuntimeTransport(x => x.model.PlayerBuilding == PlayerBuilding);
                if (ship != null)
                {
                    FakeFlowBehaviorDescription behaviorDesc = new FakeFlowBehaviorDescription(barterContract);
                    ship.BehaviorController.SetNextBehavior(behaviorDesc);
                    ship.BehaviorController.ApplyNextBehavior();

                    var wp = waypoints.GetWaypoint(WaypointsLayerCode.Boat,
                        x => TagUtility.HasTag(x, GameTags.CONTRACT_DESTINATION));
                    if (wp != null)
                    {
                        ship.navMeshAgent.enabled = true;
                        ship.navMeshAgent.speed = ship.npcViewSettings.outfitEntity.walkSpeed;
                        ship.navMeshAgent.SetDestination(wp.position);

                        // First waits until the path has been computed, so that remainingDistance
                        // is meaningful.
                        PromiseHelpers.WhenFunc(() => !ship.navMeshAgent.pathPending).Done(() =>
                        {
                            var distance = (ship.GameObject.transform.position - wp.position).magnitude;
                            const float NEAR = 0.8f;
                            // The fade starts once the remaining path is below 80% of the initial
                            // straight-line distance. For example, starting 50 units away, it
                            // fades when less than 40 remain.
                            var needed = NEAR * distance;
                            PromiseHelpers.WhenFunc(() => ship.navMeshAgent.remainingDistance < needed).Done(() =>
                            {
                                // Fades the ship to alpha 0 over 1, then despawns its view.
                                AlphaComponent.Require(ship.GameObject).FadeTo(0, 1, () =>
                                {
                                    ship.TryDespawnView();
                                });
                            });
                        });
                    }
                }
            }
            else if (Mathf.Abs(progress - 1f) < 0.1f)
            {
                RuntimeTransport ship =
                    NpcManager.Mono.GetRuntimeTransport(x => x.model.PlayerBuilding == PlayerBuilding);
                // A ship that already has a view is left alone and only logged.
                if (ship.HasView)
                {
                    Debug.Log("Strange, ship on a loaded contract building already has view");
                    return;
                }

                ship.TrySpawnView();
                if (!ship.HasView)
                    return;

                var wp = waypoints.GetWaypoint(WaypointsLayerCode.Boat, waypoint => waypoint.IsSpawn);
                if (wp != null)
                {
                    ship.GameObject.transform.position = wp.position;
                    ship.GameObject.transform.rotation = wp.rotation;
                }
            }
        }

        /// <summary>
        /// Opening starts the contract watches and clears any highlight. For any known building,
        /// the positive part of its city effect is stored as delayed resources. Both dirty flags
        /// are set.
        /// </summary>
        protected virtual void OnIsOpenChanged(object source, PropertyChangedEventArgs e)
        {
            PlayerBuilding playerBuilding = source as PlayerBuilding;
            bool isOpen = playerBuilding != null && playerBuilding.IsOpen;
            if (isOpen)
            {
                ListenContract();
                HighlightService.HighlightOff(this.gameObject);
            }

            if (playerBuilding != null)
            {
                CityResources delayResources = playerBuilding.City.CalculateEffect(playerBuilding).Positive;
                if (delayResources.HasValue)
                {
                    GameService.ActivePlayerService.cityService.StoreDelayResources(delayResources, true);
                }
            }

            SetDirtyHover();
            SetDirtyBounds();
        }

        protected virtual void OnFloorsChanged(object source, PropertyChangedEventArgs e)
        {
            SetDirtyBounds();
        }

        protected virtual void OnUpgradeChanged(object source, PropertyChangedEventArgs e)
        {
            SetDirtyHover();
            SetDirtyBounds();
        }

        /// <summary>
        /// Any edit-mode change marks the hover dirty, then runs the enter or exit hook matching
        /// the editor's state.
        /// </summary>
        protected virtual void OnEditModeChange(object source, PropertyChangedEventArgs args)
        {
            SetDirtyHover();

            var editorService = source as INewSceneBuildingEditor;
            if (editorService.InEditMode)
                OnEnterEditMode();
            else
                OnExitEditMode();
        }

        protected virtual void OnPositionChanged(object source, PropertyChangedEventArgs e)
        {
            SetDirtyHover();
        }

        /// <summary>
        /// Allows only single-pointer left-button input. In Build or ConstructionPreview HUD
        /// layouts, only the selected control may process events. With no HUD window, all such
        /// events pass.
        /// </summary>
        protected bool CanProcessUIEvent(uGUIEventListener source)
        {
            if (source.PointerCount > 1)
                return false;
            if (!source.PointerData.IsLeftMouse())
                return false;
            var system = EventSystem.current;
            if (system.GetPointersCount() > 1)
            {
                return false;
            }
            var window = WindowService.HUDWindow;
            if (window == null)
                return true;
            switch (window.Layout)
            {
                case HUDWindow.Layout.Build:
                case HUDWindow.Layout.ConstructionPreview:
                    if (Selection != this)
                        return false;
                    break;
            }
            return true;
        }

        /// <summary>
        /// The main pointer pipeline. The event is verified first, and the highlight is updated. A
        /// click that cannot be processed outside editing layouts is consumed and shown with a
        /// reject trail. Events that fail the check go to the generic handler. Events that pass are
        /// traced, Visit mode sends them to the generic handler, and otherwise they can start a
        /// long press or a click.
        /// </summary>
        protected virtual void OnUIEventTrace(uGUIEventListener source)
        {
            GameEventInfo info = new GameEventInfo(this, GameEventReceiver.Construction, source);
            int state = GameEventVerify.Default.Verify(info, UIGenericEvents.Process);
            if (state < 0)
                return;

            bool block = UIBuildingControl.Global.BlockUIEvents.HasActive() || _blockUIEvents.HasActive();
            UpdateHoverHighlight(!block && source.IsOver && source.IsMouse);

            bool uiEventCheck = CanProcessUIEvent(source);

            // Editor, Build and ConstructionPreview layouts count as editing. They bypass the
            // block and pointer checks below and never start a long press. A missing HUD counts as
            // Main.
            bool uiEditing = false;
            switch ((WindowService.HUDWindow != null ? WindowService.HUDWindow.Layout : HUDWindow.Layout.Main))
            {
                case HUDWindow.Layout.Editor:
                case HUDWindow.Layout.Build:
                case HUDWindow.Layout.ConstructionPreview:
                    uiEditing = true;
                    break;
            }

            // The reject trail is shown only for a click that is actually skipped, so editing
            // layouts never show it.
            var skipEventChecks = !uiEditing && (block || !uiEventCheck);
            if (skipEventChecks && source.EventType == EventTriggerType.PointerClick)
            {
                source.PointerData.Use();
                uGUIPointerTrail.Get().Play(source.PointerData, uGUIPointerTrail.TextureType.Reject);
            }

            if (!uiEventCheck && !uiEditing)
            {
                UIGenericEvents.ProcessEvent(source);
                return;
            }

            if (block)
                return;

            var type = source.GetEventType();
            // The last processed listener is kept in uiEventSource before trace handlers run.
            uiEventSource = source;
            InvokeTraceEvent(this, source);

            if (ViewMode == GameViewMode.Visit)
            {
                UIGenericEvents.ProcessEvent(source);
                return;
            }

            if (type == UIEventType.Hover)
                OnAnyHover(source.IsOver);

            // A long press to move the building is armed on pointer-down only outside the primary
            // tutorial and editing layouts. The building must be movable, either through the
            // global zone override or because it is not NoEdit, and the editor must allow editing
            // it.
            if (!Player.Tutorial.IsPrimaryTutorial() && !uiEditing)
            {
                var allowMove = global::Scripts.Buildings.Editing.BuildingModeMover.GlobalIgnoreZoneChecks || !this.BuildingEntity.NoEdit;

                if (allowMove)
                {
                    var editorService = Services.Get<INewSceneBuildingEditor>();
                    bool canEdit = editorService.CanEditCurrent(BuildingObject, PlayerBuilding);

                    if (canEdit && !uiEditing && source.EventType == EventTriggerType.PointerDown)
                    {
                        longPress = uGUIRegistry.Mono.GetObject<Brineria.Game.UI.uGUI.uGUILongPress>();
                        longPress.Play(source, OnLongPressHandler);
                    }
                }
            }

            if (type == UIEventType.Click)
            {
                // Clicks are ignored while the scene editor is in edit mode. Non-click events are
                // passed to the generic handler.
                bool inEditor = UIBuildingControl.editorService != null && UIBuildingControl.editorService.InEditMode;
                if (inEditor)
                    return;
                if (source.PointerData.IsLeftMouse())
                    OnUIClick();
            }
            else
            {
                UIGenericEvents.ProcessEvent(source);
            }
        }


        /// <summary>
        /// Raycasts the terrain under the pointer and reports the territory found there. It returns
        /// true only for a territory that is still locked. territory is set even when unlocked, and
        /// stays null when there is no player, camera or terrain hit.
        /// </summary>
        public static bool IsLockedTerritorry(uGUIEventListener source, out MapTerritory territory)
        {
            territory = null;

            var player = GameService.ActivePlayer;
            if (player == null) return false;
            var city = player.City;
            
            var camera = CameraControl.Mono;
            if (camera == null) return false;
            
            if(!CameraService.RaycastTerrainOnly(camera.camera.ScreenPointToRay(source.PointerData.position), out RaycastHit info))
                return false;
            
            territory = city.Map.GetTerritory(GridCell.FromPosition(info.point));
            
            return (territory != null && !city.IsTerritoryUnlocked(territory));
        }

        /// <summary>
        /// Only a completed long-press gesture, outside editing layouts, asks the context window to
        /// move this building, and only when the building is not focused.
        /// </summary>
        private void OnLongPressHandler(uGUILongPress obj)
        {
            if (obj.Gesture != uGUILongPress.PressType.LongPress)
                return;
            switch (WindowService.HUDWindow != null ? WindowService.HUDWindow.Layout : HUDWindow.Layout.Main)
            {
                case HUDWindow.Layout.Editor:
                case HUDWindow.Layout.Build:
                case HUDWindow.Layout.ConstructionPreview:
                    return;
                default:
                    if (!Focuser.IsFocused)
                        ContextWindow.Mono.MoveConstruction(PlayerBuilding);
                    return;
            }
        }


        /// <summary>
        /// Hidden buildings, or clicks with Right Alt or Right Control held, are ignored. Otherwise
        /// the click is reported to quests and handled as an icon click when a hover icon is
        /// showing, or as a plain tap otherwise.
        /// </summary>
        public void OnUIClick()
        {
            if (buildingObject.Hidden)
                return;

            if (Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.RightControl))
                return;

            QuestService.Advance(UIAdvanceData.ClickOnBuilding(GameEntity.Construction(this.BuildingEntity.ID)));
            if (this.hoverControl && this.hoverControl.HoverType != HoverType.None)
            {
                this.OnHoverClick(this.hoverControl);
            }
            else
            {
                this.OnAnyClick();
            }
        }

        /// <summary>
        /// Waits one frame after Init before marking the bounds dirty, so the attach point is
        /// recomputed by a later LateUpdate.
        /// </summary>
        protected IEnumerator UpdateHoverPointOnInit()
        {
            yield return null;

            SetDirtyBounds();
        }

        /// <summary>
        /// Does nothing for the None event or when the pooled effect has no ParticleGfx. Otherwise
        /// it places the effect, emits for duration seconds and then stops it.
        /// </summary>
        public static IEnumerator EffectRoutine(string effectEvent, Vector3 position, float duration = 5f)
        {
            if (effectEvent == EffectEventType.None)
            {
                yield break;
            }

            EffectService effectService = Services.Get<EffectService>();
            PoolComponent effect = effectService.CreateEffectByEvent(effectEvent);

            ParticleGfx particle =
                BRARIMEX.Utility.UnityTools.RequireComponent<ParticleGfx>(effect);

            if (particle == null)
                yield break;

            effect.transform.position = position;

            particle.EnableEmission(true);

            yield return new WaitForSeconds(duration);

            particle.Stop(true);
        }

        /// <summary>
        /// Animates one tap bounce along the constructionClick curve. The scale goes from 1 to 1.05
        /// and the height from its start to 1 unit higher, scaled by the tween factor each frame
        /// until the tween ends.
        /// </summary>
        public IEnumerator OnClickRoutine()
        {
            if (constructionClickCurve == null)
            {
                constructionClickCurve = ConfigService.MotionConfig.GetCurve("constructionClick");
            }

            Tween tween = new Tween()
            {
                Animation = constructionClickCurve
            };

            var bornY = this.transform.position.y;
            var endY = bornY + 1f;
            var toScale = UnityEngine.Vector3.one * 1.05f;
            while (tween.Advance(UnityEngine.Time.deltaTime))
            {
                var factor = tween.Factor;
                this.transform.localScale = UnityEngine.Vector3.Lerp(UnityEngine.Vector3.one, toScale, factor);
                var position = this.transform.position;
                position.y = Tween.Lerp(bornY, endY, factor);
                this.transform.localPosition = position;
                yield return null;
            }
        }

        /// <summary>
        /// For a skinned mesh, updateWhenOffscreen is forced on while the bounds are read, then
        /// turned back off if it was off before. Other renderers return their bounds directly.
        /// </summary>
        protected static Bounds GetRendererBounds(Renderer renderer)
        {
            SkinnedMeshRenderer skinned = renderer as SkinnedMeshRenderer;
            if (skinned == null)
                return renderer.bounds;

            bool updateWhenOffscreen = skinned.updateWhenOffscreen;
            skinned.updateWhenOffscreen = true;
            Bounds bounds = skinned.bounds;
            if (!updateWhenOffscreen)
                skinned.updateWhenOffscreen = false;

            return bounds;
        }

        /// <summary>
        /// Disposing destroys the whole game object, which in turn runs OnDestroy and its cleanup.
        /// </summary>
        public void Dispose()
        {
            this.gameObject.Destroy();
        }

        private float alpha = 1f;

        /// <summary>
        /// Setting a value approximately equal to the current one is ignored, so onAlphaChanged
        /// fires only on real changes. UpdateHoverHighlight refuses to highlight below full alpha.
        /// </summary>
        public float Alpha
        {
            get { return this.alpha; }
            set
            {
                if (BRARIMEXMath.Approximately(this.alpha, value))
                    return;
                this.alpha = value;
                this.onAlphaChanged.Execute(value);
            }
        }

        public EventList<Action<float>> onAlphaChanged;

        public event Action<float> OnAlphaChanged

        {
            add { this.onAlphaChanged += value; }
            remove { this.onAlphaChanged -= value; }
        }

        public Brineria.MVCS.IEventDispatcher Dispatcher
        {
            get { return null; }
        }

        public IServiceContainer Container
        {
            get { return null; }
        }

        public bool Dirty
        {
            get { return false; }
        }

        public void Render()
        {
        }
        /// <summary>
        /// Data comes only through Init, so setting it through the store interface throws.
        /// </summary>
        public void SetData(PlayerBuilding value)
        {
            throw new NotSupportedException();
        }
        public PlayerBuilding GetData()
        {
            return PlayerBuilding;
        }

        /// <summary>
        /// Blocking shared by all controls. An active ticket here blocks UI events and hover
        /// highlight changes on every building at once.
        /// </summary>
        public static class Global
        {
            public static readonly Tickets BlockUIEvents = new Tickets();
        }
    }
}
