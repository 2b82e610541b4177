/*
 * Runs the main in-game HUD. Scene objects are found by string keys through the nested Linker, and
 * the window shows the main, build, visit or editor layout to suit the current view mode and
 * layout. Property watches on the player, city, staff and inventory set dirty flags and call
 * SetDirty. Each repaint then calls UpdateLayout, which resets ForceVisibility, lets the tutorial
 * assists set it again, and ends in UpdateHalfVisibility, which reads that flag and the visibility
 * tickets to fade the canvas group. The nested EditorLogic switches building-editor modes through
 * static methods, and CameraLogic saves and restores camera presets.
 */
using System;
using System.ComponentModel;
using CityBuilder.Building;
using CityBuilder.Building.Editing;
using CityBuilder.Roads;
using JetBrains.Annotations;
using Brineria.Automation;
using Brineria.Data;
using Brineria.Game.Analytics;
using Brineria.Game.Automation;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows.Collections;
using Brineria.Game.UI.uGUI.Windows.Store;
using Brineria.Game.UI.Windows.MauiChallenge;
using Brineria.IO;
using Brineria.Motion;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.Reactive;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BRARIMEX.Extensions;
using System.Reactive.Disposables;

namespace Brineria.Game.UI.uGUI.Windows {
    /// <summary>
    /// The main HUD window. Its layout, view mode, edit mode and road type are reactive properties,
    /// and the rest of the game changes them to switch which widgets are shown.
    /// </summary>
    public class uGUIHUDWindow : uGUIWindow, IHUDWindow {
        /// <summary>
        /// The alpha target used when a half-visible ticket is the strongest active ticket.
        /// OnInitialize also passes this value as the duration of the fade motion.
        /// </summary>
        protected const float HALF_VISIBILITY_ALPHA = 0.3f;
        protected const bool SHOW_ALL_BUTTONS = false;

        /// <see cref="WatchCollection"/>
        protected WatchCollection dataWatches;
        /// <see cref="WatchCollection"/>
        protected WatchCollection playerWatches;
        /// <see cref="WatchCollection"/>
        protected WatchCollection cityWatches;
        /// <see cref="WatchCollection"/>
        protected WatchCollection staffWatches;
        /// <see cref="WatchCollection"/>
        protected WatchCollection inventoryWatches;
        /// <summary>
        /// Each flag is set by its matching watch callback before SetDirty is called, so a repaint
        /// can tell which area changed. OnRepaint passes isStaffDirty to Property.Set with false
        /// before it refreshes the staff icon.
        /// </summary>
        protected bool isPlayerDirty;
        protected bool isCityDirty;
        protected bool isStaffDirty;
        protected bool isInventoryDirty;

        /// <summary>
        /// Created in Start with this window as its Subject. OnRepaint uses its undo and commit
        /// watches while the Editor layout is active.
        /// </summary>
        protected EditorLogic editLogic;
        /// <summary>
        /// Cleared at the start of each UpdateLayout pass and set again by an assist that has an
        /// open tutorial task. When it is set, UpdateHalfVisibility targets an alpha of 1 whatever
        /// tickets are active.
        /// </summary>
        protected bool ForceVisibility;
        /// <summary>
        /// Starts at 0, so the first layout pass with any new store items, for example 2 &gt; 0,
        /// shows the badge. The stored value stays 0 until the construction button is tapped.
        /// </summary>
        private int oldNewItemsCount;

        /// <summary>
        /// The clock can sit outside this window's hierarchy. In that case OnVisibleChanged sets
        /// its visibility directly, and UpdateLayout looks it up in the registry when the field is
        /// null.
        /// </summary>
        public uGUIDayTimeWidget clock;

        /// <summary>
        /// Together with the main view mode and the Main layout, this decides whether UpdateLayout
        /// shows the desert city button.
        /// </summary>
        [NonSerialized]
        public bool displayButtons01;

        /// <summary>
        /// Added to the linked root in OnInitialize and set to fade a CanvasGroup.
        /// UpdateHalfVisibility and SetTransparent read the alpha and raycast setting of that
        /// group.
        /// </summary>
        [NonSerialized]
        public uGUIFadeMotion transparencyMotion;

        protected CompositeDisposable reactives;

        /// <summary>
        /// An event validation hook that is installed only during the primary tutorial build
        /// assist. It is disposed before it is replaced and again by DispableAssists.
        /// </summary>
        public ExecuteEventValidation.Anonymous buildingClickBlock;

        /// <summary>
        /// Carries the edit-mode focus callbacks that are wired in Awake and scoped to the UI focus
        /// scope.
        /// </summary>
        protected FocusRemote editModeFocus;

        #region Constructors

        /// <summary>
        /// A change in any of the three HUD visibility ticket sets reruns UpdateHalfVisibility. The
        /// watch handles go to LazyDisposables.
        /// </summary>
        protected uGUIHUDWindow() {
            LazyDisposables.Add(GameTickets.NotVisibleHUD.HasActiveWatch(OnHalfVisibleTicketsDirty));
            LazyDisposables.Add(GameTickets.NotVisibleAllHUDs.HasActiveWatch(OnHalfVisibleTicketsDirty));
            LazyDisposables.Add(GameTickets.HalfVisibleHUD.HasActiveWatch(OnHalfVisibleTicketsDirty));
        }
        #endregion

        #region Properties

        /// <summary>
        /// The HUDWindow singleton that handles the button actions and the view-mode and tool-name
        /// lookups for this window.
        /// </summary>
        public HUDWindow Tools => HUDWindow.Mono;

        /// <summary>
        /// The window's view data, typed as HUDWindowData. InitializeDataWatches reads the player
        /// and services from it.
        /// </summary>
        public HUDWindowData Data => GetLazyViewDataAs<HUDWindowData>();

        #region Layout

        [SerializeField]
        protected HUDWindow.Layout layout;

        /// <summary>
        /// Setting the same value again raises nothing, because SetProperty decides whether the
        /// change is reported.
        /// </summary>
        public HUDWindow.Layout Layout {
            get { return layout;}
            set { if(!reactive.SetProperty(ref layout, value)) return; }
        }
        #endregion

        #region ViewMode

        [SerializeField]
        protected GameViewMode viewMode;

        public GameViewMode ViewMode {
            get { return viewMode;}
            set {
                // A changed view mode always drops the layout back to Main. Setting the current
                // mode again leaves the layout as it is.
                if(!reactive.SetProperty(ref viewMode, value)) return;
                Layout = HUDWindow.Layout.Main;
            }
        }
        #endregion

        #region Mode

        [SerializeField]
        protected HUDWindow.EditMode editMode;

        public HUDWindow.EditMode EditMode {
            get { return editMode;}
            set { if(!reactive.SetProperty(ref editMode, value)) return; }
        }
        #endregion

        #region RoadType

        [SerializeField]
        protected RoadMaterialType roadType;

        public RoadMaterialType RoadType {
            get { return roadType;}
            set { if(!reactive.SetProperty(ref roadType, value)) return; }
        }
        #endregion
        #endregion

        #region Unity event functions

        protected override void Awake() {
            base.Awake();

            // Registers this window as the Main window type before the focus remote is built.
            windowType = Brineria.UI.WindowType.Main;

            // Focus handling for edit mode. The callbacks below decide what happens when the HUD
            // gains focus, is about to gain it, loses it, or is asked whether it may lose it.
            editModeFocus = new FocusRemote(this) {
                DefaultScope = FocusService.Mono.UI,

                OnGotFocus = EditModeGotFocus,
                OnLostFocus = EditModeLostFocus,
                OnWillGetFocus = EditModeWillGetFocus,
                OnCanLoseFocus = EditModeCanLoseFocus,
            };
        }

        protected override void Start() {
            base.Start();

            var logic = new LogicBox();

            // The editor logic is placed in a local LogicBox and kept in editLogic so that
            // OnRepaint can refresh its watches.
            logic.Add(editLogic = new EditorLogic {Subject = this});
        }

        protected override void OnVisibleChanged() {
            base.OnVisibleChanged();

            // A clock parented elsewhere does not follow this window's active state, so its
            // visibility is set here.
            if(clock && !clock.transform.IsChildOf(transform)) {
                clock.SetVisible(Visible);
            }

            // Recomputes the fade, because a hidden window snaps its canvas group alpha to 0.
            UpdateHalfVisibility();
        }
        #endregion

        #region Initialize

        protected override void OnInitialize() {
            // Binds the Linker store to this game object first, so the keyed lookups through @_ in
            // the rest of this method can resolve.
            UILinks.InitLinks(@_, gameObject);

            base.OnInitialize();

            clock = @_["GAME_CLOCK"].RequireComponent<uGUIDayTimeWidget>();

            // Fields are filled from links only when they are still empty, so a reference that is
            // already assigned is kept.
            if(!miscObjects.buttonDesertCity) miscObjects.buttonDesertCity = @_["DESERT_BUTTON"].RequireComponent<uGUIElement>();

            #region Layouts

            if(!buildLayout.root) buildLayout.root = @_["BUILD_LAYOUT"];
            if(!buildLayout.buttonRotate) buildLayout.buttonRotate = @_["BUILD_LAYOUT_ROTATE"].RequireComponent<uGUIElement>();
            if(!buildLayout.buttonCancel) buildLayout.buttonCancel = @_["BUILD_LAYOUT_CANCEL"].RequireComponent<uGUIElement>();
            if(!buildLayout.buttonOK) buildLayout.buttonOK = @_["BUILD_LAYOUT_OK"].RequireComponent<uGUIButton>();

            if(!visitLayout.root) visitLayout.root = @_["VISIT_LAYOUT"];

            // The null checks on the visit buttons keep initialization going when a link returns
            // nothing.
            visitLayout.buttonGoHome = @_.RequireLinks<AnimatedButton>("VISIT_LAYOUT_GO_HOME");
            if(visitLayout.buttonGoHome != null) visitLayout.buttonGoHome.Events.TrySubscribe(EventTriggerType.PointerClick, x => Tools.GoHomeClick(this));

            visitLayout.quest = @_.RequireLinks<AnimatedButton>("VISIT_LAYOUT_QUEST");
            if(visitLayout.quest != null) visitLayout.quest.Events.TrySubscribe(EventTriggerType.PointerClick, x => Tools.NextQuest());

            visitLayout.travel = @_.RequireLinks<AnimatedButton>("VISIT_LAYOUT_TRAVEL_BUTTON");
            // The world map opens from the visit travel button only after the primary tutorial is
            // over.
            if(visitLayout.travel != null) visitLayout.travel.Events.TrySubscribe(EventTriggerType.PointerClick, x => {
                if(!GameService.ActivePlayer.Tutorial.IsPrimaryTutorial()) {
                    Tools.OpenWorldMap();
                }
            });

            #region Edit

            // The tool name label is excluded from raycasts. The root and photo layout canvas
            // groups ignore parent groups, so ancestor alpha and interactable settings do not
            // reach them.
            editLayout.toolNameText.RequireComponent<uGUIRaycastExclude>();
            @_.GameObject.RequireComponent<CanvasGroup>().ignoreParentGroups = true;
            @_.PhotoLayout.RequireComponent<CanvasGroup>().ignoreParentGroups = true;

            #endregion
            #endregion

            // Makes sure a CanvasGroup exists before the fade motion below is set to fade one.
            @_.GameObject.RequireComponent<CanvasGroup>();

            // The fade runs for HALF_VISIBILITY_ALPHA seconds (0.3) with sine ease in and out, and
            // it drives the CanvasGroup.
            transparencyMotion =
                @_.GameObject.RequireComponent<uGUIFadeMotion>(
                    x => {
                            x.Playback.Options.Duration(HALF_VISIBILITY_ALPHA);
                            x.Playback.Ease.UseSineEase(EasingMode.EaseInOut);
                            x.FadeObject = uGUIFadeMotion.FadeType.CanvasGroup;
                    }
                );

            #region Side Bar

            // Each side bar button forwards a pointer click to the matching action on Tools. The
            // photo button turns on photo mode in the linked photo layout.
            @_.Quests.Events.TrySubscribe(EventTriggerType.PointerClick, x => Tools.NextQuest());
            // A tap marks the new store items seen: the next layout pass stores their count.
            @_.Constructions.Events.TrySubscribe(EventTriggerType.PointerClick, x => { oldNewItemsCount = int.MaxValue; Tools.OpenConstructions(); });
            @_.Trade.Events.TrySubscribe(EventTriggerType.PointerClick, x => Tools.OpenTrade(this));
            @_.Travel.Events.TrySubscribe(EventTriggerType.PointerClick, x => Tools.OpenTravel(this));
            @_.MauiChallenge.Events.TrySubscribe(EventTriggerType.PointerClick, x => Tools.OpenAhievements(this));
            @_.Chests.Events.TrySubscribe(EventTriggerType.PointerClick, x => Tools.OpenChests(this));
            @_.Photo.Events.TrySubscribe(EventTriggerType.PointerClick, x => @_.PhotoLayout.ActivatePhotoMode(true));
            #endregion
            #region Misc

            // The desert city button loads a cheat city and exists only when it was found in
            // OnInitialize.
            if(miscObjects.buttonDesertCity)
                miscObjects.buttonDesertCity.Click += x => BuildingCheats.LoadDesertCity();

            UICreationTools.SetupButtonsWithColorBurn(
                miscObjects.buttonDesertCity,
                buildLayout.buttonRotate,
                buildLayout.buttonCancel,
                buildLayout.buttonOK
            );
            #endregion

            // The destroy tool button is active only when the UI config enables debug display.
            editLayout.buttonDestroy.GameObject.Activate(ConfigService.UIConfig.showDebug);

            // Finishing a tutorial reruns UpdateLayout, which also rechecks the tutorial assists.
            Context.app.Tie<CompleteTutorialEvent>(UpdateAssists);

            // Both challenge events and challenge objects refresh the Maui challenge button. The
            // call after them sets its first state.
            Context.Game.Subscribe<PlayerChallengeEvent>()
                .To(UpdateMauiChallengeButton);

            Context.Game.Subscribe<PlayerChallenge>()
                .To(UpdateMauiChallengeButton);

            UpdateMauiChallengeButton();
        }

        /// <summary>
        /// Shows the Maui challenge button only when the active player has a Maui challenge with a
        /// behaviour and a status of Active or ReadyToCollect. In every other case, including a
        /// null player or challenge, the button is hidden. When it is shown, the badge displays the
        /// number of complete task views, for example "2" when 2 of 3 are complete, and the badge
        /// is hidden when that number is 0.
        /// </summary>
        void UpdateMauiChallengeButton() {
            // Does nothing until the window's initialized flag is set.
            if(!initialized) return;

            bool enabled = false;
            var player = GameService.ActivePlayer;
            if(player != null) {
                var challenges = player.Challenges;
                if(challenges != null) {
                    var challenge = challenges.MauiChallenge;
                    if(challenge != null) {
                        enabled = challenge.Behaviour != null;

                        var status = challenge.Status;
                        if(enabled) {
                            enabled = status == ChallengeStatus.Active || status == ChallengeStatus.ReadyToCollect;
                        }
                    }
                }
            }

            var links = @_.MauiChallenge;
            if(links == null)
                return;
            links.GameObject.Activate(enabled);

            if(!enabled)
                return;

            // Updates the view model before its task views are counted, so the count matches the
            // current challenge state.
            var viewModel = Context.Game.Get<MauiChallengeViewModel>();
            viewModel.Update();
            var count = 0;
            foreach(var data in viewModel.taskViews) {
                if(data.complete) {
                    count++;
                }
            }

            links.CountWidget.Value.SetText(count.ToString());
            links.CountWidget.SetVisible(count > 0);
        }

        /// <summary>
        /// Sets the fixed button labels from the text service. This runs on static repaints, not on
        /// every repaint.
        /// </summary>
        protected override void OnRepaintStatic() {
            base.OnRepaintStatic();

            @_.Constructions.Label.SetText(TextService.HUDWindow.BuildNow);
            @_.Chests.Label.SetText(TextService.HUDWindow.Chests);
            @_.Trade.Label.SetText(TextService.HUDWindow.Trade);
            @_.Travel.Label.SetText(TextService.HUDWindow.Travel);
            visitLayout.buttonGoHome.Label.SetText(TextService.HUDWindow.GoHomeButton);
            visitLayout.travel.Label.SetText(TextService.HUDWindow.Travel);
        }

        void OnHalfVisibleTicketsDirty(object source, PropertyChangedEventArgs e) {
            UpdateHalfVisibility();
        }

        /// <summary>
        /// A transparent HUD lets input through to what lies under it; its alpha follows the
        /// visibility tickets.
        /// </summary>
        public void SetTransparent(bool transparent) {
            // A canvas group with blocksRaycasts off no longer catches pointer events, so taps
            // reach the scene underneath.
            var canvasGroup = transparencyMotion.RequireComponent<CanvasGroup>();
            if(canvasGroup != null) canvasGroup.blocksRaycasts = !transparent;
            UpdateHalfVisibility();
        }

        /// <summary>
        /// When the window is hidden or animateToVisible is false, the alpha snaps to 0 and the
        /// fade range becomes 0 to 1. Otherwise a target alpha is chosen, a from/to range is built
        /// around it, and the motion is resumed. Last, the motion's Normalized value is set from
        /// the range and the alpha that was read at the start.
        /// </summary>
        private void UpdateHalfVisibility() {
            var canvasGroup = transparencyMotion.RequireComponent<CanvasGroup>();
            if(canvasGroup == null) return;

            float alpha = canvasGroup.alpha;
            if(animateToVisible == false || !Visible) {
                canvasGroup.alpha = 0;
                transparencyMotion.from = 0;
                transparencyMotion.to = 1;
            }
            else {
                bool isTutorial = Tools.IsTutorial;

                bool hasNotVisibleHUD = GameTickets.NotVisibleHUD.HasActive();
                bool hasNotVisibleAllHUDs = GameTickets.NotVisibleAllHUDs.HasActive();
                bool hasHalfVisibleHUD = GameTickets.HalfVisibleHUD.HasActive();

                // Checks are made in priority order: force visibility gives 1, then tutorial or
                // any not-visible ticket gives 0, then a half-visible ticket gives 0.3, and
                // otherwise 1. For example, with only a half-visible ticket active the target is
                // 0.3, but if a not-visible ticket is also active it is 0.
                float targetAlpha = ForceVisibility ? 1f : isTutorial ? 0f : hasNotVisibleHUD ? 0f : hasNotVisibleAllHUDs ? 0f : hasHalfVisibleHUD ? HALF_VISIBILITY_ALPHA : 1f;

                // Fading down, for example from alpha 1 to a target of 0.3, sets the range to
                // 0.3–1 and passes false to Continue. Fading up or holding, for example from 0.3
                // to 1, sets the range to 0–1 and calls Continue with no argument.
                if(alpha > targetAlpha) {
                    transparencyMotion.from = targetAlpha;
                    transparencyMotion.to = 1f;
                    transparencyMotion.waitForSeconds = 0f;
                    transparencyMotion.Continue(false);
                }
                else {
                    transparencyMotion.from = 0f;
                    transparencyMotion.to = targetAlpha;
                    switch(layout) {
                        case HUDWindow.Layout.Editor:
                            transparencyMotion.waitForSeconds = 0f;
                            break;
                        default:
                            transparencyMotion.waitForSeconds = 0f;
                            break;
                    }
                    transparencyMotion.Continue();
                }
            }

            // Sets the motion's position from the from/to range and the alpha read before the
            // branch. For example, with a range of 0.3–1 and an alpha of 1, the inputs are 0.3, 1
            // and 1.
            transparencyMotion.Normalized = Tween.InLerp(transparencyMotion.from, transparencyMotion.to, alpha);
        }

        /// <summary>
        /// Builds each area's watch collection the first time and later points the existing
        /// collection at the new subject. The player and city get one any-property watch each. The
        /// inventory gets a watch on every storage, created only when an inventory exists. The
        /// staff gets one watch.
        /// </summary>
        void InitializeDataWatches() {
            var player = Data.GetPlayer();
            var service = Data.PlayerService;

            if(playerWatches == null)
                playerWatches = new WatchCollection(2) {player.WatchAnyProperty(OnPlayerPropertyChanged, true)};
            else
                playerWatches.SwitchSubject(player);

            // The city service is null when the view data has no player service.
            var cityService = service != null ? service.cityService : null;
            if(cityWatches == null)
                cityWatches = new WatchCollection(1) {cityService.WatchAnyProperty(OnCityPropertyChanged, true)};
            else
                cityWatches.SwitchSubject(cityService);

            var inventory = player != null ? player.Inventory : null;
            if(inventoryWatches == null) {
                if(inventory != null) {
                    inventoryWatches = new WatchCollection(inventory.storages.Count);
                    foreach(var storage in inventory.storages)
                        storage.WatchAnyProperty(OnInventoryPropertyChanged, true);
                }
            }
            else
                inventoryWatches.SwitchSubject(inventory);

            var staff = player != null ? player.Staff : null;
            if(staffWatches == null)
                staffWatches = new WatchCollection(1) {staff.WatchAnyProperty(OnStaffPropertyChanged, true)};
            else
                staffWatches.SwitchSubject(staff);
        }

        /// <summary>
        /// Each of these handlers flags only its own area and asks for a repaint. OnRepaint decides
        /// what to refresh.
        /// </summary>
        void OnPlayerPropertyChanged(object source, PropertyChangedEventArgs e) {
            isPlayerDirty = true;
            SetDirty();
        }

        void OnCityPropertyChanged(object sender, PropertyChangedEventArgs e) {
            isCityDirty = true;
            SetDirty();
        }

        void OnInventoryPropertyChanged(object sender, PropertyChangedEventArgs e) {
            isInventoryDirty = true;
            SetDirty();
        }

        void OnStaffPropertyChanged(object sender, PropertyChangedEventArgs e) {
            isStaffDirty = true;
            SetDirty();
        }

        public void UpdateQuests() {
        }

        void UpdateAssists(CompleteTutorialEvent x) {
            UpdateLayout();
        }

        /// <summary>
        /// Available from the component context menu in the Unity editor. It marks every area dirty
        /// for one full refresh.
        /// </summary>
        [ContextMenu("Set All Dirty")]
        public void SetAllDirty() {
            isPlayerDirty = true;
            isCityDirty = true;
            isStaffDirty = true;
            isInventoryDirty = true;
            SetDirty();
        }
        #endregion

        #region Overrides of uGUIWindow

        /// <summary>
        /// While dataWatches is null, the per-area watches are built or switched to a new subject.
        /// Otherwise dataWatches is switched to the current Data.
        /// </summary>
        protected override void UpdateViewDataBindings() {
            base.UpdateViewDataBindings();
            if(dataWatches == null) InitializeDataWatches();
            else dataWatches.SwitchSubject(Data);
        }

        protected override void OnViewDataPropertyChanged(object source, PropertyChangedEventArgs e) {
            base.OnViewDataPropertyChanged(source, e);

            // A null property name means the whole view data object changed, so every binding is
            // rebuilt.
            if(e.PropertyName == null) UpdateViewDataBindings();
        }

        /// <summary>
        /// Repaint order: layout and assists first, then staff values when flagged, then quests,
        /// then, in the Editor layout only, the undo and commit watches and the tool name label.
        /// </summary>
        protected override void OnRepaint() {
            base.OnRepaint();

            UpdateLayout();

            #region Staff-related stuff

            if(Property.Set(ref isStaffDirty, false)) {
                UpdateStaffValues();
            }
            #endregion

            UpdateQuests();

            switch(layout) {
                case HUDWindow.Layout.Editor:
                    // Refreshing these watches calls CanUndoChanged and CanCommitChanged, which
                    // set the undo and OK button styles from the editor.
                    editLogic.canUndoWatch.Refresh();
                    editLogic.canCommitWatch.Refresh();
                    break;
            }
            
            switch(layout) {
                case HUDWindow.Layout.Editor:
                    editLayout.toolNameText.SetText(Tools.GetToolName(editMode, roadType));
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Shows the face icon of the next available worker on the construction button, or an empty
        /// icon name when no worker or entity is available. The sprite is loaded from Resources
        /// only when SetCacheObject under ICON_NAME reports true.
        /// </summary>
        protected void UpdateStaffValues() {
            var player = Data.GetPlayer();
            var staff = player.Staff;
            if(staff == null) return;

            var worker = staff.GetNextAvailableWorker();
            var entity = worker != null ? worker.Entity : null;

            var icon = entity != null ? entity.FaceIcon : string.Empty;
            if(@_.Constructions.SetCacheObject("ICON_NAME", icon)) {
                @_.Constructions.Icon.SetSprite(Resources.Load<Sprite>(icon));
            }
        }

        /// <summary>
        /// Resolves the effective view mode through Tools and turns layouts and buttons on or off
        /// to match it and the current layout. It then runs the tutorial assists and recomputes the
        /// fade.
        /// </summary>
        protected void UpdateLayout() {
            // Cleared first so that only the assist found in this pass can turn it back on before
            // UpdateHalfVisibility reads it.
            ForceVisibility = false;
            GameViewMode mode = Tools.GetViewMode(viewMode);
            bool needMain = mode == GameViewMode.Main;
            bool needVisit = mode == GameViewMode.Visit;
            bool needCityVisit = mode == GameViewMode.CityVisit;
            bool needForAnyVisit = needVisit || needCityVisit;

            @_.MainLayout.Activate(needMain);
            if(buildLayout.root) buildLayout.root.SetActive(needMain && Layout == HUDWindow.Layout.Build);

            // In the Editor layout the toggle for the current tool is switched on. Road types map
            // Asphalt to buttonRoad, Pedestrian to buttonRoad2, Dirt to buttonRoad3 and Broken to
            // buttonRoad4, the reverse of BtnRoadOnClick. Other road types and edit modes select
            // no toggle.
            switch(layout) {
                case HUDWindow.Layout.Editor:

                    EditButtonToggle toggle = null;
                    switch(editMode) {
                        case HUDWindow.EditMode.Road:

                            switch(roadType) {
                                case RoadMaterialType.Asphalt:
                                    toggle = editLayout.buttonRoad;
                                    break;
                                case RoadMaterialType.Dirt:
                                    toggle = editLayout.buttonRoad3;
                                    break;
                                case RoadMaterialType.Pedestrian:
                                    toggle = editLayout.buttonRoad2;
                                    break;
                                case RoadMaterialType.Broken:
                                    toggle = editLayout.buttonRoad4;
                                    break;
                            }
                            break;
                        case HUDWindow.EditMode.Destroy:
                            toggle = editLayout.buttonDestroy;
                            break;
                    }
                    if(toggle != null) {
                        var toggleObject = toggle.Toggle;
                        if(toggleObject) {
                            toggleObject.isOn = true;
                        }
                    }

                    break;
            }

            // The visit layout shows in both Visit and CityVisit modes, and its travel button is
            // off in Visit mode.
            visitLayout.root.Activate(needForAnyVisit);
            visitLayout.travel.GameObject.Activate(!needVisit);
            miscObjects.buttonDesertCity.SetVisible(needMain && layout == HUDWindow.Layout.Main && displayButtons01);

            var player = GameService.ActivePlayer;

            bool isNotMaxLevel = player != null && player.Level < GameSettingsEntity.MaxPlayerLevel;

            // Quests, Trade, Chests and Photo are always switched off here. Constructions, Travel
            // and the clock show only in the main view with the Main layout.
            @_.Quests.GameObject.Activate(false);

            bool needForAnyMain = needMain && layout == HUDWindow.Layout.Main;
            @_.Constructions.GameObject.Activate(needForAnyMain);
            // The new-items badge also needs HasNewConstructions to report a count above the
            // stored one.
            @_.Constructions.NewItemsBadge.Activate(needForAnyMain && HasNewConstructions());
            @_.Trade.GameObject.Activate(false);
            bool needForTravel = needMain && layout == HUDWindow.Layout.Main;
            @_.Travel.GameObject.Activate(needForTravel);
            @_.Chests.GameObject.Activate(false);
            @_.Photo.GameObject.Activate(false);

            if(clock == null) clock = uGUIRegistry.Mono.GetObject<uGUIDayTimeWidget>();
            clock.SetVisible(needMain && layout == HUDWindow.Layout.Main, false);

            // The world map window is visible exactly when the layout is WorldMap.
            var mapWindow = UIWindow.GetWindow("WorldMapWindow");
            if(mapWindow != null) {
                mapWindow.Visible = Layout == HUDWindow.Layout.WorldMap;
            }

            // Assists run before the fade update because they can set ForceVisibility.
            UpdateTutorialAssist(mode);
            UpdateHalfVisibility();
        }

        bool HasNewConstructions() {
            // With no StoreUI of this type there is no badge. The store is initialized before its
            // new item count is read.
            var storeUI = WindowService.StoreUI as StoreUI;
            if(storeUI == null)
                return false;

            storeUI.Initialize();

            var newItemsCount = storeUI.model.NewItemsCount();
            // This reports true while the count of new store items is above the stored count. A
            // grown count is not stored until the build button is tapped, so the badge stays
            // through later layout passes. If the count drops from 5 to 3 and then rises to 4, the
            // badge shows again because 4 > 3.
            bool changed = newItemsCount > oldNewItemsCount;
            if(!changed) oldNewItemsCount = newItemsCount;
            return changed;
        }

        /// <summary>
        /// Clears the assist task, then looks for one: both visit modes use the visit assist and
        /// the main mode uses the build assist. An open task keeps the HUD forced visible. No task,
        /// or a completed one, removes the finger, the blinking and the click block.
        /// </summary>
        void UpdateTutorialAssist(GameViewMode viewMode) {
            assistableTask = null;
            switch(viewMode) {

                case GameViewMode.Visit:
                    UpdateVisitAssist();
                    break;
                case GameViewMode.CityVisit:
                    UpdateVisitAssist();
                    break;
                case GameViewMode.Main:
                    UpdateBuildAssist();
                    break;
            }

            if(assistableTask != null && !assistableTask.IsComplete) {
                // It is necessary because some widget(location widget for example) can't get this flag
                ForceVisibility = true;
            }
            else {
                DispableAssists();
            }
        }

        /// <summary>
        /// The finger is closed only when this window owns it, so a finger opened by another owner
        /// stays open. Blinking stops on both assisted buttons in every case where a finger was
        /// held.
        /// </summary>
        void DispableAssists() {
            if(tutorialFinger != null) {
                if(tutorialFinger.owner == (object)this)
                    tutorialFinger.Close();
                @_.Constructions.SetBlinking(false);
                visitLayout.buttonGoHome.SetBlinking(false);
                tutorialFinger = null;
            }
            ForceVisibility = false;
            buildingClickBlock.TryDispose();
        }

        /// <summary>
        /// Gates the build assist. It is cleared once the player taps the construction button, and
        /// the same flag on StoreUI is then set, so the store continues the assist.
        /// </summary>
        public bool CanRunBuildAssist { get; set; }

        /// <summary>
        /// The tutorial task the current assist points at. It is cleared at the start of each
        /// UpdateTutorialAssist pass.
        /// </summary>
        protected TaskData assistableTask;

        uGUITutorialFinger tutorialFinger;
        /// <summary>
        /// Built as functions, so the finger position is recomputed from the button's current
        /// screen rect each time it is read.
        /// </summary>
        FunctionValue<Vector2> fingerFrom;
        FunctionValue<Vector2> fingerTo;

        /// <summary>
        /// Looks for an intent task whose objective is a ConstructionObjective. If one is found, a
        /// pulsing finger is shown on the construction button after a short delay, and the HUD is
        /// forced visible.
        /// </summary>
        void UpdateBuildAssist() {
            if(!CanRunBuildAssist) return;
            var playerQuest = GameService.ActivePlayer.Quests;
            bool hasNotCompletedTask = !playerQuest.Active.IsNullOrEmpty();

            if(IntentService.Task != null) {
                var objective = IntentService.Task.Objective as ConstructionObjective;
                if(objective != null) {
                    assistableTask = GameService.ActivePlayer.Quests.FindIntentTaskData(null);
                }
            }

            if(assistableTask != null) {

                // After the 0.1 second delay the task is checked again, because a later layout
                // pass may have cleared or completed it in the meantime.
                PromiseHelpers.Delay(0.1f).Always(() => {
                    if(assistableTask == null || assistableTask.IsComplete) return;

                    tutorialFinger = uGUIRegistry.Get<uGUITutorialFinger>();
                    if(tutorialFinger != null) {
                        @_.Constructions.SetBlinking(true);
                        fingerTo = new FunctionValue<Vector2>(() => {
                            var fromRect = @_.Constructions.Back.GetScreenRect();
                            return fromRect.center;
                        });
                        tutorialFinger.SetFinger(FingerType.Pulse);
                        tutorialFinger.SetPosition(fingerTo);
                        // Tapping the finger sends a pointer click to the construction button and
                        // hands the assist over to the store before a full repaint.
                        tutorialFinger.onClick = () => {
                            @_.Constructions.Events.Execute(EventTriggerType.PointerClick);
                            CanRunBuildAssist = false;
                            WindowService.StoreUI.CanRunBuildAssist = true;
                            Repaint(true);
                        };
                        tutorialFinger.owner = this;
                        tutorialFinger.Open();
                    }
                });

                // In the primary tutorial, pointer events are accepted only on the construction
                // button or on the finger. A click on the construction button hands the assist
                // over to the store. Outside the primary tutorial, the handoff happens at once.
                if(Data.Player.Tutorial.IsPrimaryTutorial()) {
                    buildingClickBlock.TryDispose();
                    buildingClickBlock = ExecuteEventsHooks.CreateValidation();
                    // Returns false for events without pointer data or without a raycast hit, so
                    // those events are blocked while the tutorial runs.
                    buildingClickBlock.function = (x, EventType) => {

                        var pointerEventData = x as PointerEventData;
                        if(pointerEventData == null) return false;

                        var raycastResult = pointerEventData.pointerCurrentRaycast;

                        GameObject gameObject = raycastResult.gameObject;
                        if(gameObject == null) return false;

                        var target = @_.Constructions.GameObject.transform;
                        var isValid = gameObject.transform.IsChildOf(target);

                        // Hits on the finger pass without a handoff, because the finger's own
                        // onClick handles that.
                        if(!isValid && tutorialFinger != null) {
                            return gameObject.transform.IsChildOf(tutorialFinger.gameObject.transform);
                        }

                        if(!isValid) {
                            return false;
                        }

                        if(EventType == EventTriggerType.PointerClick) {
                            CanRunBuildAssist = false;
                            WindowService.StoreUI.CanRunBuildAssist = true;
                            Repaint(true);
                        }
                        return true;
                    };
                }
                else {
                    CanRunBuildAssist = false;
                    WindowService.StoreUI.CanRunBuildAssist = true;
                }

                ForceVisibility = true;
            }
        }

        /// <summary>
        /// Looks for an intent task whose objective is a CityObjective with the CompleteVisitIsland
        /// action. If one is found, a pulsing finger points at the go-home button and the HUD is
        /// forced visible. The visit quest button is always hidden here.
        /// </summary>
        void UpdateVisitAssist() {
            var playerQuest = GameService.ActivePlayer.Quests;
            bool hasNotCompletedTask = !playerQuest.Active.IsNullOrEmpty();

            if(IntentService.Task != null) {
                var advanceable = IntentService.Task.Objective as CityObjective;
                if(advanceable != null && advanceable.Action == CityAction.CompleteVisitIsland) {
                    assistableTask = GameService.ActivePlayer.Quests.FindIntentTaskData(null);
                }
            }

            if(assistableTask != null) {
                PromiseHelpers.Delay(0.1f).Always(() => {

                    if(assistableTask == null || assistableTask.IsComplete) return;

                    tutorialFinger = uGUIRegistry.Get<uGUITutorialFinger>();

                    if(tutorialFinger != null) {
                        visitLayout.buttonGoHome.SetBlinking(true);

                        fingerTo = new FunctionValue<Vector2>(() => {
                            var rect = visitLayout.buttonGoHome.GameObject.TryRectTransform();
                            // The finger goes to the rect position plus half its size. For
                            // example, a position of (100,50) and a size of (80,40) give (140,70).
                            return (Vector2)rect.position + rect.sizeDelta * 0.5f;
                        });

                        tutorialFinger.SetFinger(FingerType.Pulse);
                        tutorialFinger.SetPosition(fingerTo);
                        // Tapping the finger runs the go-home button's click handler.
                        tutorialFinger.onClick = () => visitLayout.buttonGoHome.onClick.TryExecute();
                        tutorialFinger.owner = this;
                        tutorialFinger.Open();
                    }
                });

                ForceVisibility = true;
            }

            visitLayout.quest.GameObject.Activate(false);
        }

        #region Edit

        /// <summary>
        /// When edit mode gets focus and a building is selected, that building's focus UI is
        /// updated and the scene editor starts editing its building object.
        /// </summary>
        private void EditModeGotFocus(FocusScope scope) {
            var building = UIBuildingControl.Selection;
            if(!building) return;

            building.Focuser.UpdateUI();

            var editor = Services.Get<ISceneBuildingEditor>();
            editor.StartEditing(building.BuildingObject);
        }

        /// <summary>
        /// Losing focus while an edit mode is active simulates a click on the cancel button, so the
        /// edit is abandoned in the same way as a manual cancel.
        /// </summary>
        private void EditModeLostFocus(FocusScope scope) {
            if(editMode == HUDWindow.EditMode.None)
                return;

            editLayout.cancel.Events.TryExecute(EventTriggerType.PointerClick);
        }

        /// <summary>
        /// A construction focus that is active when edit mode is about to take focus is moved to
        /// the construction attach key instead of being replaced.
        /// </summary>
        private void EditModeWillGetFocus(FocusScope scope) {
            var constructionFocus = scope.ActiveFocus as UIConstructionFocus;
            if(constructionFocus != null) {
                scope.MoveActiveToAttach(FocusService.ConstructionKey);
            }
        }

        /// <summary>
        /// Focus is always released when no edit mode is active. In an edit mode, a null target
        /// keeps focus, and a construction focus is attached as a construction while focus is kept.
        /// Any other target may take focus only if it, or its proxy focus, is a UI element.
        /// </summary>
        private bool EditModeCanLoseFocus(FocusScope scope, object other) {
            if(editMode == HUDWindow.EditMode.None)
                return true;

            if(other == null)
                return false;

            var constructionFocus = other as UIConstructionFocus;
            if(constructionFocus != null) {
                constructionFocus.AttachAsConstruction();
                return false;
            }

            return other is IUIElement || FocusTools.GetProxyFocus(other) is IUIElement;
        }
        #endregion

        #region Automation

        /// <summary>
        /// Ranks this window one step above the base priority for automation.
        /// </summary>
        protected override int AutomationPriority => base.AutomationPriority + 1;

        public HudElements EnabledElements { get; set; }

        /// <summary>
        /// Checks run in this order: a non-Main layout with base availability, then a visit task
        /// with an active go-home button, then a build or open task while the HUD is visible and
        /// the construction button is active, then Visit view mode. If none of these apply, it
        /// returns false.
        /// </summary>
        public override bool IsAutomationAvailable() {
            bool hasEditMode = layout != HUDWindow.Layout.Main && base.IsAutomationAvailable();
            if(hasEditMode) return true;

            var visitDestinations = GameService.ActivePlayer.Quests.FindIntentTaskData(
                data => {
                    var advanceable = data.TaskEntity.Objective as CityObjective;
                    return advanceable != null && advanceable.Action == CityAction.CompleteVisitIsland;
                }
            );

            if(visitDestinations != null) {
                bool isHomeButtonExist = visitLayout.buttonGoHome != null;
                bool isHomeButtonActive = isHomeButtonExist && visitLayout.buttonGoHome.GameObject.activeInHierarchy;
                if(isHomeButtonActive) return true;
            }

            var constructionTaskData = GameService.ActivePlayer.Quests.FindIntentTaskData(
                data => {
                    var objective = data.TaskEntity.Objective as ConstructionObjective;
                    return objective != null && (objective.Action == ConstractionAction.Build || objective.Action == ConstractionAction.Open);
                }
            );

            var canvasGroup = @_.GameObject.GetComponent<CanvasGroup>();
            // An alpha below 0.01 counts as invisible. In that case the construction task check is
            // skipped.
            bool isInvisible = Math.Abs(canvasGroup.alpha) < 0.01f;

            if(constructionTaskData != null && !isInvisible) {
                bool isConstructionsExist = @_.Constructions != null;
                return isConstructionsExist && @_.Constructions.GameObject.activeInHierarchy;
            }

            if(Tools.GetViewMode(viewMode) == GameViewMode.Visit) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Under the Accurate policy, the Editor layout resolves to clicking cancel, and a pending
        /// build or open task resolves to clicking the construction button. Anything else falls
        /// through to the base resolution.
        /// </summary>
        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor) {

            var policy = actor.GetKnownPolicy();

            switch(policy.type) {
                case KnownPolicy.Type.Accurate:

                    if(layout == HUDWindow.Layout.Editor)
                        return windowUnit.concreteButtonClick.UseButton(editLayout.cancel.GameObject);

                    var constructionTaskData = GameService.ActivePlayer.Quests.FindIntentTaskData(
                        data => {
                            var objective = data.TaskEntity.Objective as ConstructionObjective;
                            return objective != null && (objective.Action == ConstractionAction.Build || objective.Action == ConstractionAction.Open);
                        }
                    );

                    if(constructionTaskData != null)
                        return windowUnit.concreteButtonClick.UseButton(@_.Constructions.GameObject);
                    break;
            }
            return base.ResolveAutomationBody(actor);
        }
        #endregion

        /// <summary>
        /// Keyed lookups into the window's linked objects. Each property performs its lookup every
        /// time it is read.
        /// </summary>
        public class Linker : UILinksStore {
            #region Matching properties

            public GameObject MainLayout => this["MAIN_LAYOUT"];
            public AnimatedButton Quests => this.RequireLinks<AnimatedButton>("QUEST_BUTTON");
            public ConstructionsLinks Constructions => this.RequireLinks<ConstructionsLinks>("BUILD_BUTTON");
            public AnimatedButton Trade => this.RequireLinks<AnimatedButton>("TRADE_BUTTON");
            public KakamoraEventWidget.Links MauiChallenge => this.RequireLinks<KakamoraEventWidget.Links>("maui_challenge_button");
            public AnimatedButton Travel => this.RequireLinks<AnimatedButton>("TRAVEL_BUTTON");
            public AnimatedButton Chests => this.RequireLinks<AnimatedButton>("CHESTS_BUTTON");
            public AnimatedButton Photo => this.RequireLinks<AnimatedButton>("PHOTO_BUTTON");
            public uGUIPhotoModeLayout PhotoLayout =>
                this.RequireComponentByObject<uGUIPhotoModeLayout>("PHOTO_LAYOUT");

            /// <summary>
            /// The construction button also exposes its new-items badge and the back rect that the
            /// tutorial finger targets.
            /// </summary>
            public class ConstructionsLinks : AnimatedButton {
                public GameObject NewItemsBadge => this["new-badge"];
                public RectTransform Back => UnityTools.RectTransform(this["back"]);

            }
            #endregion
        }

        /// <summary>
        /// Created together with the window and bound to the game object in OnInitialize.
        /// </summary>
        public readonly Linker @_ = new Linker();

        #region Attributes

        /// <summary>
        /// Filled from links in OnInitialize only where a field is still empty.
        /// </summary>
        public class BuildLayout {
            public GameObject root;
            public uGUIButton buttonOK;
            public uGUIElement buttonCancel;
            public uGUIElement buttonRotate;
            public uGUIElement buttonBatch;
        }

        protected readonly BuildLayout buildLayout = new BuildLayout();

        /// <summary>
        /// Holds the editor tool buttons. UpdateLayout checks the road and destroy toggles, and the
        /// editor logic styles the ok and undo buttons.
        /// </summary>
        public class EditLayout {
            public GameObject root;

            public Text toolNameText;

            public readonly EditButtonToggle buttonMove = new EditButtonToggle();
            public readonly EditButtonToggle buttonRotate = new EditButtonToggle();
            public readonly EditButtonToggle buttonBox = new EditButtonToggle();
            public readonly EditButtonToggle buttonDestroy = new EditButtonToggle();
            public readonly EditButtonToggle buttonPaint = new EditButtonToggle();
            public readonly EditButtonToggle buttonWater = new EditButtonToggle();
            public readonly EditButtonToggle buttonRoad = new EditButtonToggle();
            public readonly EditButtonToggle buttonRoad2 = new EditButtonToggle();
            public readonly EditButtonToggle buttonRoad3 = new EditButtonToggle();
            public readonly EditButtonToggle buttonRoad4 = new EditButtonToggle();
            public readonly EditButtonLinks ok = new EditButtonLinks();
            public readonly EditButtonLinks cancel = new EditButtonLinks();
            public readonly EditButtonLinks undo = new EditButtonLinks();
        }

        protected readonly EditLayout editLayout = new EditLayout();

        /// <summary>
        /// Filled from the VISIT_LAYOUT links in OnInitialize.
        /// </summary>
        public class VisitLayout {
            public GameObject root;
            public AnimatedButton buttonGoHome;
            public AnimatedButton quest;
            public AnimatedButton travel;
        }

        protected readonly VisitLayout visitLayout = new VisitLayout();

        public class MiscObjects {
            public uGUIElement buttonDesertCity;
        }

        protected readonly MiscObjects miscObjects = new MiscObjects();
        #endregion

        #region Nested type: EditButtonToggle

        /// <summary>
        /// A set of links for a toggle button element.
        /// </summary>
        public class EditButtonToggle : EditButtonLinks {
            #region Properties

            /// <summary>
            ///  Get a managed Toggle script instance.
            /// </summary>
            public Toggle Toggle => GetToggle();
            #endregion

            #region Overrides of UILinksStore

            /// <summary>
            /// Calls GetToggle straight away so the toggle is set up before it is first used.
            /// </summary>
            public override void Initialize() {
                base.Initialize();
                GetToggle();
            }
            #endregion

            /// <summary>
            /// The toggle setup is passed to RequireCacheObject under TOGGLE. It turns off the
            /// transition, sets the style state to ACTIVE when the toggle is on and NORMAL when it
            /// is off, and joins the nearest parent ToggleGroup, including inactive ones.
            /// </summary>
            protected Toggle GetToggle() {
                return RequireCacheObject("TOGGLE", (store => store.GameObject.RequireComponent<Toggle>(
                                                        x => {
                                                            x.transition = Selectable.Transition.None;
                                                            x.onValueChanged.AddListener(
                                                                y => Style.SetState(
                                                                    y ?
                                                                        ColorState.ACTIVE :
                                                                        ColorState.NORMAL
                                                                )
                                                            );

                                                            x.group = x.GetComponentInParent<ToggleGroup>(true);
                                                        }
                                                    )));
            }
        }
        #endregion

        #region Nested type: EditButtonLinks

        public class EditButtonLinks : ButtonLinks {
            #region Overrides of UILinksStore

            /// <summary>
            /// Gives every edit button the color burn setup along with its color burn and image
            /// material effects.
            /// </summary>
            public override void Initialize() {
                base.Initialize();

                var gameObject = GameObject;
                UICreationTools.SetupButtonWithColorBurn(gameObject, true);

                gameObject.RequireComponent<uGUIMaterialColorBurnEffect>();
                gameObject.RequireComponent<uGUIMaterialImageEffect>();
            }
            #endregion
        }
        #endregion

        #region Nested type: EditorLogic

        /// <summary>
        /// Tracks the editor's undo and commit state for the HUD buttons. Its static members switch
        /// editor modes and accept, cancel or undo edits. Static fields are shared by all
        /// instances.
        /// </summary>
        public class EditorLogic : Logic<uGUIHUDWindow> {
            protected static bool denyCameraSwitch;

            public PropertyWatch canUndoWatch;
            public PropertyWatch canCommitWatch;

            protected static ISceneEditorSfAdaptor buildEditor;

            #region Constructors

            public EditorLogic() {
                // The watches start without a subject. The subject is set, and buildEditor stored,
                // when the editor adaptor service becomes available.
                canUndoWatch = new PropertyWatch(null, null, true, CanUndoChanged);
                canCommitWatch = new PropertyWatch(null, null, true, CanCommitChanged);

                Services.Wait(
                    typeof(ISceneEditorSfAdaptor),
                    (locator, service) => {
                        buildEditor = service as ISceneEditorSfAdaptor;
                        canUndoWatch.Subject = buildEditor;
                        canCommitWatch.Subject = buildEditor;
                    }
                );
            }
            #endregion

            #region Properties

            /// <summary>
            /// Falls back to a service lookup while the Services.Wait callback has not yet stored
            /// the editor.
            /// </summary>
            public static ISceneEditorSfAdaptor BuildEditor => buildEditor ??
                Services.Get<ISceneEditorSfAdaptor>();
            #endregion

            #region Public methods

            /// <summary>
            /// A static copy of the last mode set. The rotate callbacks use it to tell whether
            /// rotate mode is already active.
            /// </summary>
            internal static HUDWindow.EditMode editMode;

            /// <summary>
            /// When force is true and the scene editor is not in edit mode, the non-flow window
            /// flag is set and editing starts before the mode changes. The mode is then stored, the
            /// selected building is blurred for Destroy or Road, and the mode is pushed to the HUD
            /// window. The road material is reset to Asphalt when leaving road mode, the window's
            /// road type is synced, and the matching editor action is run.
            /// </summary>
            public static void SetMode(HUDWindow.EditMode mode, bool force = false) {
                var sceneSelectableEditor = Services.Get<INewSceneBuildingEditor>();

                if(force && !sceneSelectableEditor.InEditMode) {
                    GameStateService.Mono.Union.SetValue(GameStateProperties.NON_FLOW_WINDOW_OPEN, true);
                    BuildEditor.StartEditing();
                    Debug.Log("starting editing");
                }

                editMode = mode;

                switch(mode) {
                    case HUDWindow.EditMode.Destroy:
                    case HUDWindow.EditMode.Road:

                        var building = UIBuildingControl.Selection;
                        if(building) {
                            building.Focuser.Blur(true);
                        }

                        break;
                }

                GameNotify.Display("Build Mode: " + mode);

                var window = WindowRegistry.Mono.GetWindow<uGUIHUDWindow>();
                if(window) {
                    window.EditMode = mode;
                }

                var roadBuilder = Services.Get<SceneRoadBuilder>();
                // Any mode other than Road resets the road material to Asphalt, so the next road
                // session starts from asphalt.
                if(mode != HUDWindow.EditMode.Road && roadBuilder) {
                    roadBuilder.roadMaterialType = RoadMaterialType.Asphalt;
                }

                if(window) {
                    if(roadBuilder) {
                        window.RoadType = roadBuilder.roadMaterialType;
                    }
                    window.SetDirty();
                }

                if(BuildEditor != null) {
                    // Only Move, Rotate, Destroy and Road call an editor action. None and any
                    // other mode do nothing here.
                    switch(mode) {
                        case HUDWindow.EditMode.Move:
                            BuildEditor.Move();
                            break;
                        case HUDWindow.EditMode.Rotate:
                            BuildEditor.Rotate();
                            break;
                        case HUDWindow.EditMode.Destroy:
                            BuildEditor.Remove();
                            break;
                        case HUDWindow.EditMode.Road:
                            BuildEditor.BuildRoad();
                            break;
                    }
                }
                else Debug.LogError("PANIC");



                #region Camera

                denyCameraSwitch = true;

                if(!denyCameraSwitch)
                    switch(mode) {
                        case HUDWindow.EditMode.None:
                            CameraLogic.ApplyPreset(null);
                            break;
                        case HUDWindow.EditMode.Road:
                            CameraLogic.ApplyPreset(CameraLogic.Config.roadsMode);
                            break;
                        case HUDWindow.EditMode.Move:
                        case HUDWindow.EditMode.Rotate:
                        case HUDWindow.EditMode.Destroy:
                            CameraLogic.ApplyPreset(CameraLogic.Config.buildingsMode);
                            break;

                        default:
                            throw new ArgumentOutOfRangeException("mode");
                    }

                denyCameraSwitch = true;
                #endregion
            }

            /// <summary>
            /// Reads the mode from the HUD window, or returns None when no HUD window is
            /// registered.
            /// </summary>
            public static HUDWindow.EditMode GetMode() {
                var window = WindowRegistry.Mono.GetWindow<uGUIHUDWindow>();
                return window ? window.EditMode : HUDWindow.EditMode.None;
            }
            #endregion

            #region Actions

            /// <summary>
            /// Returns false without an editor or when the scene editor cannot accept. Otherwise it
            /// accepts the changes and resets the mode to None.
            /// </summary>
            public static bool Accept() {
                if(BuildEditor == null) {
                    return false;
                }

                if(!Services.Get<INewSceneBuildingEditor>().CanAccept)
                    return false;

                BuildEditor.AcceptChanges();

                SetMode(HUDWindow.EditMode.None);

                return true;
            }

            /// <summary>
            /// Cancels editing and resets the mode to None. Without an editor it does nothing.
            /// </summary>
            public static void Cancel() {
                if(BuildEditor == null) {
                    return;
                }

                BuildEditor.CancelEditing();

                SetMode(HUDWindow.EditMode.None);
            }

            /// <summary>
            /// The notification is shown even when no editor exists.
            /// </summary>
            public static void Undo() {
                GameNotify.Display("Build Mode: UNDO");

                if(BuildEditor != null)
                    BuildEditor.Undo();
            }
            #endregion

            #region Methods

            protected override void Subscribe(uGUIHUDWindow obj) {
            }

            protected override void Unsubsctibe(uGUIHUDWindow obj) {
            }
            #endregion

            #region Callbacks

            private void BtnMoveOnClick(uGUIEventListener x) {
                SetMode(HUDWindow.EditMode.Move);
            }

            /// <summary>
            /// Pressing rotate while already in rotate mode rotates again instead of re-entering
            /// the mode.
            /// </summary>
            private void BtnRotateOnClick(uGUIEventListener x) {
                if(editMode != HUDWindow.EditMode.Rotate) SetMode(HUDWindow.EditMode.Rotate, true);
                else if(BuildEditor != null) BuildEditor.Rotate();
            }

            private void BtnDestroyOnClick(uGUIEventListener x) {
                SetMode(HUDWindow.EditMode.Destroy);
            }

            /// <summary>
            /// The road material is chosen by which button's events raised the click, and an
            /// unmatched source gives None. Road mode is then forced on.
            /// </summary>
            private void BtnRoadOnClick(uGUIEventListener x) {
                var builder = Services.Get<SceneRoadBuilder>();
                if(builder == null) return;

                if(x == Subject.editLayout.buttonRoad.Events)
                    builder.roadMaterialType = RoadMaterialType.Asphalt;
                else if(x == Subject.editLayout.buttonRoad2.Events)
                    builder.roadMaterialType = RoadMaterialType.Pedestrian;
                else if(x == Subject.editLayout.buttonRoad3.Events)
                    builder.roadMaterialType = RoadMaterialType.Dirt;
                else if(x == Subject.editLayout.buttonRoad4.Events)
                    builder.roadMaterialType = RoadMaterialType.Broken;
                else if(x == Subject.editLayout.buttonWater.Events)
                    builder.roadMaterialType = RoadMaterialType.Water;
                else
                    builder.roadMaterialType = RoadMaterialType.None;

                SetMode(HUDWindow.EditMode.Road, true);
            }

            /// <summary>
            /// The layout returns to Main only when Accept succeeds.
            /// </summary>
            private void BtnOkOnClick(uGUIEventListener x) {
                if(Accept())
                    Subject.Layout = HUDWindow.Layout.Main;
            }

            /// <summary>
            /// Cancels editing, rejects the active build and returns to the Main layout whatever
            /// the editor state.
            /// </summary>
            private void BtnCancelOnClick(uGUIEventListener x) {
                Cancel();
                BuildService.RejectActive();
                Subject.Layout = HUDWindow.Layout.Main;
            }

            private static void BtnUndoOnClick(uGUIEventListener x) {
                Undo();
            }

            private void BtnBuildCancelOnClick(uGUIElement x) {
                BtnCancelOnClick(x.EventListener);
                BuildService.RejectActive();
            }

            private void BtnBuildRotateOnClick(uGUIElement x) {
                if(editMode != HUDWindow.EditMode.Rotate) SetMode(HUDWindow.EditMode.Rotate, true);
                else if(BuildEditor != null) BuildEditor.Rotate();
            }

            /// <summary>
            /// Needs the editor to allow a commit and BuildActive to succeed with the current batch
            /// flag. A single build with no building in the active build accepts and returns to
            /// Main. Otherwise the editor runs a batch build.
            /// </summary>
            private void BtnBuildOkOnClick(uGUIElement x) {
                if(!BuildEditor.CanCommit)return;
                if(!BuildService.BuildActive(GameState.BatchBuild))
                    return;

                if(!GameState.BatchBuild && !BuildService.Active.HasBuilding) {
                    if(Accept())
                        Subject.Layout = HUDWindow.Layout.Main;
                    return;
                }

                if(BuildEditor == null) {
                    return;
                }

                if(!BuildEditor.CanCommit)
                    return;

                BuildEditor.BatchBuild();
            }

            /// <summary>
            /// Batch build is forced on for one OK click and the previous value is restored
            /// afterwards. For example, false becomes true during the call and false again after
            /// it.
            /// </summary>
            private void BtnBuildBatchOnClick(uGUIElement source) {
                var batchStatus = GameState.BatchBuild;
                GameState.BatchBuild = true; {
                    BtnBuildOkOnClick(source);
                }
                GameState.BatchBuild = batchStatus;
            }

            /// <summary>
            /// The OK button style is NORMAL when the editor can commit and DISABLED otherwise. It
            /// does nothing without a subject.
            /// </summary>
            private void CanCommitChanged(object source, PropertyChangedEventArgs e) {
                if(Subject == null)
                    return;
                var button = Subject.editLayout.ok;
                button.Style.SetState(buildEditor.CanCommit ? ColorState.NORMAL : ColorState.DISABLED);
            }

            private void CanUndoChanged(object source, PropertyChangedEventArgs e) {
                if(Subject == null)
                    return;
                var button = Subject.editLayout.undo;
                button.Style.SetState(buildEditor.CanUndo ? ColorState.NORMAL : ColorState.DISABLED);
            }
            #endregion
        }
        #endregion

        #region Nested type: CameraLogic

        /// <summary>
        /// Saves the camera state before the first preset is applied and restores it when a null
        /// preset is applied.
        /// </summary>
        public class CameraLogic {
            public const float ZoomStep = 25f;

            public static CameraControl Camera {
                get { return CameraControl.Mono; }
            }

            private static CameraControlConfig _config;

            public static CameraControlConfig Config {
                // The camera config is loaded lazily from its config file on each access.
                get { return ConfigFile<CameraControlConfig>.Lazy; }
            }

            public static CameraControl.Preset lastPreset;

            /// <summary>
            /// Does nothing without a camera. The first preset takes a snapshot of the camera into
            /// lastPreset. A later preset restores that snapshot before applying itself, so presets
            /// do not stack. Data flags are merged into the snapshot, for example A | B, so a
            /// restore covers every field any preset touched. A null preset restores the snapshot
            /// and clears it.
            /// </summary>
            public static void ApplyPreset(CameraControl.Preset preset) {
                if(Camera == null) return;

                if(preset != null) {
                    if(lastPreset == null) {
                        lastPreset = new CameraControl.Preset(Camera);
                    }
                    else {
                        Camera.ApplyPreset(lastPreset);
                    }

                    lastPreset.dataFlag |= preset.dataFlag;

                    // The global blocker's Invalidate counter is raised only while the preset is
                    // applied and lowered straight afterwards.
                    CameraControl.GlobalBlocker.Invalidate += 1;
                    Camera.ApplyPreset(preset);
                    CameraControl.GlobalBlocker.Invalidate -= 1;
                }
                else {
                    Camera.ApplyPreset(lastPreset);
                    lastPreset = null;
                }
            }
        }
        #endregion
    }
}
