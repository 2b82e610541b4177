/*
 * Acts as a lazily created shared controller behind the building context menus. It maps a player
 * building's state to a menu layout and launches contracts, upgrades and boosts through the
 * commerce and contract services. It also drives the in-scene move editor: the four edit commands
 * are built once in the constructor and share the sceneConstruction proxy. GetMoveContextWindow
 * points that proxy at the building being edited before handing the commands to the move window.
 * Confirm, reject and destroy all end in OnEditComplete, which resets the editor and the HUD.
 * Quest and intent state from IntentService decides which buttons GetMotions makes blink.
 */
using System;
using System.Collections.Generic;
using CityBuilder;
using CityBuilder.Building;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Brineria.Collections;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.Commands;
using Brineria.Game.Controllers;
using Brineria.Game.Jobs;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using Brineria.MVCS;
using Brineria.UI;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game.UI
{
    public class ContextWindow
    {
        #region commands

        /// <summary>
        /// The edit commands are created in the constructor and registered on the move window by
        /// GetMoveContextWindow. Each pairs an action with a can-execute check.
        /// </summary>
        protected ICommand onEditRotate;
        protected ICommand onEditReject;
        protected ICommand onEditConfirm;
        protected ICommand onEditDestroy;

        /// <summary>
        /// Holds the building currently shown in the move window. GetMoveContextWindow sets it, and
        /// the command checks and GetConstructionView read it.
        /// </summary>
        protected readonly LiveValueProxy<IPlacingBuilding> sceneConstruction = new LiveValueProxy<IPlacingBuilding>();

        /// <summary>
        /// Backing field for Mono, created on first access.
        /// </summary>
        private static ContextWindow _mono;

        /// <summary>
        /// Resolves PlayerCommerceService on demand. Being static, it is shared by every instance.
        /// </summary>
        protected static LazyService<PlayerCommerceService> lazyCommerce = new LazyService<PlayerCommerceService>();

        #endregion

        protected ContextWindow()
        {
            // Rotate is offered only when an editor service exists and it allows rotating the
            // building held in sceneConstruction. The view event is emitted after the rotation
            // with the current icon manager, which is null when no building is set.
            onEditRotate = Command.Create(
                () =>
                {
                    SceneEditorProxy.Rotate();
                    BuildingViewEvent.ROTATE.Emit(this.GetConstructionView());
                },
                () => SceneEditor != null && SceneEditor.CanRotate(sceneConstruction.GetValue())
            );

            // Reject cancels the current edit through the adaptor and then runs the shared
            // completion steps.
            onEditReject = Command.Create(
                () =>
                {
                    SceneEditorProxy.CancelEditing();
                    ContextWindow.OnEditComplete();
                },
                () => SceneEditor != null
            );

            // Destroy's check does not need the editor service. With no building in
            // sceneConstruction it reports true; otherwise the building entity must allow
            // destruction.
            onEditDestroy = Command.Create(
                () =>
                {
                    SceneEditorProxy.RemoveCurrent();
                    BuildingViewEvent.DESTROY.Emit(this.GetConstructionView());
                    ContextWindow.OnEditComplete();
                },
                () =>
                {
                    var sceneEditorBuilding = sceneConstruction.GetValue();
                    if (sceneEditorBuilding != null)
                    {
                        if (!sceneEditorBuilding.PlayerBuildingEntity.CanDestroy()) return false;
                    }

                    return true;
                }
            );

            // Confirm is enabled only when the adaptor reports that the edits can be committed.
            // AcceptChanges runs before OnEditComplete, which itself calls CancelEditing on the
            // same adaptor.
            onEditConfirm = Command.Create(
                () =>
                {
                    SceneEditorProxy.AcceptChanges();
                    ContextWindow.OnEditComplete();
                },
                () => SceneEditor != null && SceneEditorProxy.CanCommit
            );
        }

        /// <summary>
        /// Both editor accessors query the service locator on every read, so they return whatever
        /// is registered at that moment. The command checks test the editor for null before using
        /// it.
        /// </summary>
        private static INewSceneBuildingEditor SceneEditor
        {
            get { return Services.Get<INewSceneBuildingEditor>(); }
        }

        private static ISceneEditorSfAdaptor SceneEditorProxy
        {
            get { return Services.Get<ISceneEditorSfAdaptor>(); }
        }

        /// <summary>
        /// Shared tail of confirm, reject and destroy. It leaves edit mode, cancels any remaining
        /// edit, puts the HUD back on its main layout, then closes the move window and empties its
        /// command list.
        /// </summary>
        private static void OnEditComplete()
        {
            SceneEditor.EditMode = EditMode.None;
            SceneEditorProxy.CancelEditing();

            var hudWindow = WindowService.HUDWindow;
            if (hudWindow != null)
            {
                hudWindow.Layout = uGUI.Windows.HUDWindow.Layout.Main;
            }

            var moveWindow = WindowService.MoveContextWindow;
            if (moveWindow != null)
            {
                moveWindow.Close(true);
                moveWindow.ViewData.ClearCommands();
            }
        }

        /// <summary>
        /// Lazily creates the single instance. The constructor is protected, so this is the only
        /// way in from outside a subclass.
        /// </summary>
        public static ContextWindow Mono
        {
            get { return _mono ?? (_mono = new ContextWindow()); }
        }

        /// <summary>
        /// Returns the icon manager of the building being edited, or null when none is set. It is
        /// the payload of the rotate and destroy view events.
        /// </summary>
        public IStore<PlayerBuilding> GetConstructionView()
        {
            var sceneBuilding = sceneConstruction.Value;
            if (sceneBuilding == null) return null;
            return sceneBuilding.BuildingIconManager;
        }

        public enum Layout
        {
            None,

            Ecology,
            Electricity,

            Living,
            Contracts,
            UnderConstruction,
        }

        public enum ObjectID
        {
            None,

            LaunchContract,
            LaunchUpgrade,
            CompleteNowCoins,
            CompleteNowMoney,
        }

        #region public methods

        /// <summary>
        /// Open buildings take the layout of their category. A closed building shows nothing while
        /// it has a ready contract and otherwise gets the under-construction layout. Example: a
        /// closed building with no ready contract gives UnderConstruction.
        /// </summary>
        public Layout GetLayout(PlayerBuilding construction)
        {
            if (construction == null) return Layout.None;
            
            // get appropriate layout
            if (construction.IsOpen)
            {
                return this.GetLayout(construction.GetBuilding().Category);
            }
            
            if (construction.HasReadyContract())
            {
                // not show layout when ready contract exists
                return Layout.None;
            }

            return Layout.UnderConstruction;
        }

        /// <summary>
        /// Business, Factory and Material share the Contracts layout and Recreation maps to
        /// Ecology. Any category not listed gives None.
        /// </summary>
        public Layout GetLayout(BuildingClass category)
        {
            switch (category)
            {
                case BuildingClass.Living:
                    return Layout.Living;
                case BuildingClass.Business:
                case BuildingClass.Factory:
                case BuildingClass.Material:
                    return Layout.Contracts;
                case BuildingClass.Electricity:
                    return Layout.Electricity;
                case BuildingClass.Recreation:
                    return Layout.Ecology;
                default:
                    return Layout.None;
            }
        }

        /// <summary>
        /// Passes false as the second argument, whereas LaunchUpgrade passes true to
        /// ContractService.LaunchUpgrade.
        /// </summary>
        public bool CanLaunchUpgrade(PlayerBuilding construction) {
            return ContractService.CanLaunchUpgrade(construction, false) ;
        }

        /// <returns>0 when the upgrade was handled.</returns>
        public int LaunchUpgrade(PlayerBuilding construction)
        {
           // The next tier is looked up first. At maximum floors the upgrade becomes a move to
           // that tier through the next-tier window, and nothing happens when no next tier exists.
           // Otherwise the contract level cap rises by one before the upgrade is launched.
           var nextBuilding = GameData.Buildings.GetByID(construction.GetBuilding().NextTierId);

            if(construction.HasMaxFloors())
            {
                if (nextBuilding != null)
                {
                    INextTierWindow nextWindow = WindowService.NextTierWindow;
                    nextWindow.Data.NowConstruction = construction;
                    nextWindow.Data.NextConstruction = nextBuilding;
                    nextWindow.Visible = true;
                }
            }
            else
            {
                construction.ContractMaxLevel += 1;
                ContractService.LaunchUpgrade(construction, true);
            }
            return 0;
        }

        /// <summary>
        /// Determines whether the specified contract can be launched.
        /// </summary>
        /// <param name="contract">The contract.</param>
        public bool CanLaunchContract(PlayerContract contract)
        {
            // Without an active game or player service the contract cannot be launched. Any
            // non-negative commerce result counts as launchable, so 0 and positive codes both
            // allow it.
            if (GameService.Active == null) return false;
            if (GameService.Active.PlayerService == null) return false;

            var playerCommerceService = lazyCommerce.Service;
            int value = playerCommerceService.CanLaunchContract(contract);
            return value >= 0;
        }

        /// <returns> < 0 if error, 0 if success.</returns>
        public int LaunchContract(PlayerBuilding construction, PlayerContract contract)
        {
            // First finds the building's UI control and runs the commerce check. The -997 code is
            // handled separately, and any other negative code stops here. After a launch the
            // method queues a short UI pause, reports quest progress and starts whatever NPC or
            // flow behaviour the building type needs.
            var gameService = GameService.Active;
            var playerCommerceService = lazyCommerce.Service;
            int result;

            var buildingControl = UIBuildingControl.ByEntity(construction);
            IPlacingBuilding buildingObject = null;
            if (buildingControl == null)
            {
                // A missing UI control yields -228, which falls into the negative-result branch
                // below and is logged and returned. Past that branch, buildingObject is therefore
                // set.
                result = -228;
            }
            else
            {
                buildingObject = buildingControl.BuildingObject;
                result = playerCommerceService.CanLaunchContract(contract);
            }

            // For -997 the required items are collected. If the contract cannot withdraw them, an
            // exchange is offered whose success callback calls LaunchContract again and refreshes
            // the craft window when it is active. Execution then continues to the launch below
            // either way.
            if (result == -997)
            {
                var required = DynamicArray<GameEntityCount>.Lazy.Get();
                var canTrade = contract.CanWithdraw(GameService.ActivePlayer, required);
                if (canTrade < 0)
                {
                    new Exchange<PlayerContract>().ContextAsDeal(contract).AllowOverflow().Success(
                        playerContract =>
                        {
                            var win = WindowRegistry.Mono.GetWindow<CraftContextWindow>();
                            LaunchContract(construction, contract);
                            if (win.IsActive) win.SetDirty();
                            }
                    ).ResolveNew();
                }
            }
            else if (result < 0)
            {
                Debug.Log("Error #" + result + ": " + playerCommerceService.Commerce.GetError(result));
                return result;
            }
            
            // The launch result is checked again after the UI queue entry is added. That entry has
            // priority -1000 and a 0.2 second delay, and it completes itself as soon as it runs.
            result = playerCommerceService.LaunchContract(contract);
            WindowSystem.Mono.Queue.Enqueue(new GameQueueObject() { Priority = -1000, Delay = .2f, Func = (obj) => { obj.Complete(); } });
            if (result < 0) {
                return result;
            }

            // quests
            QuestService.Advance(ConstructionAdvanceData.FromBuilding(buildingObject,ConstractionAction.LaunchContract));
            // Each successful launch advances the launch-contract quest action. Job contracts also
            // advance a one-unit job start. Sale contracts advance the trade action plus one
            // inventory step per sale entry.
            if (contract.JobEntity != null)
            {
                QuestService.Advance(JobAdvanceData.Start(GameEntity.Job(contract.JobEntity.ID), 1));
            }

            if (contract.sale != null)
            {
                QuestService.Advance(ConstructionAdvanceData.FromBuilding(buildingObject, ConstractionAction.LaunchTradeContract));
            }
            if (contract.sale != null)
                foreach (var item in contract.sale.entries) QuestService.Advance(InventoryAdvanceData.SaleEntity(item));

            // The first matching case picks the follow-up. Production contracts start the
            // item-contract AI. Buildings without contract jobs animate a professional. Fishing
            // ports with contract jobs rebind their flow.
            bool hasWorker = contract.Construction.GetBuilding().HasContractJobs();

            if (contract.ProductionItem != null)
            {
                AITools.StartItemContract(buildingObject.PlayerBuildingEntity);
            }
            else if (!hasWorker)
            {
                var npcManager = Services.Get<NpcManager>();
                var placing = Services.Get<IBuildingManager>().GetByEntity(contract.Construction);
                // Only professionals that have a view and whose occupied building is this
                // building's placing object qualify. When none is found, nothing is animated.
                var npc = npcManager.GetProfessional(item =>
                    item.HasView &&
                    item.humanoid.OccupiedBuilding == placing);

                if (npc != null)
                {
                    npc.animationPlayer.ForceNext("outdoorwork", anim => anim.tag == contract.Construction.BuildingID.ToString());
                    // Turns the NPC to the interaction waypoint's horizontal rotation, then plays
                    // outdoorwork and returns to idle.
                    AITools.ProfessionalInteractionWaypoint(construction).Then(
                        wp => AITools.SetHorizontalEulerRot(npc.humanoid, wp.rotation.eulerAngles)).Then(
                            prof => prof.PlayAnimation("outdoorwork", "idle"));
                }
            }
            else if (contract.Construction.GetBuilding().IsFishingPort)
            {
                // rebinding intent when the fishing contracts starts.
                var intent = new FlowFishingContractStart(construction);
                intent.AssignToBuilding(false);
            }

            
            // In Visit mode, every registered building control has its hover state marked dirty
            // after the launch.
            switch (gameService.View.ViewMode)
            {
                case GameViewMode.Main:
                case GameViewMode.Default:
                case GameViewMode.CityVisit:
                    var collectionIntent = IntentService.Collection;
                    var entry = collectionIntent.FinderEntry;
                    break;

                case GameViewMode.Visit:
                    foreach (var control in UIBuildingControl.Registry) control.SetDirtyHover();
                    break;
            }

            return 0;
        }

        /// <summary>
        /// All three overloads create the contract through the commerce model. The active game's
        /// player is the owner and the player of the currently shown view is the visitor. They
        /// differ only in the extra level, job or sale argument.
        /// </summary>
        public PlayerContract CreateContract(PlayerBuilding construction, int contractLevel)
        {
            var gameService = GameService.Active;
            var me = gameService.Player;
            var visitor = gameService.View.ActiveView.Player;
            var playerCommerceService = lazyCommerce.Service;
            PlayerContract contract = playerCommerceService.Commerce.CreateContract(me, visitor, construction, contractLevel);

            return contract;
        }

        public PlayerContract CreateContract(PlayerBuilding construction, int contractLevel, JobEntity job) {
            var gameService = GameService.Active;
            var me = gameService.Player;
            var visitor = gameService.View.ActiveView.Player;
            var playerCommerceService = lazyCommerce.Service;
            PlayerContract contract = playerCommerceService.Commerce.CreateContract(me, visitor, construction, contractLevel, job);

            return contract;
        }

        public PlayerContract CreateContract(PlayerBuilding construction, PlayerSale sale)
        {
            var gameService = GameService.Active;
            var me = gameService.Player;
            var visitor = gameService.View.ActiveView.Player;
            var playerCommerceService = lazyCommerce.Service;
            PlayerContract contract = playerCommerceService.Commerce.CreateContract(me, visitor, construction, sale);

            return contract;
        }

        /// <returns> < 0 if error, 0 if success.</returns>
        public int BoostConstruction(PlayerBuilding construction, CurrencyType currency)
        {
            // A building whose UI control has active tweens is refused with -2 before the contract
            // service is asked. A false result from the service maps to -1.
            var uiBuilding = UIBuildingControl.ByEntity(construction);
            if(uiBuilding && uiBuilding.TweenTickets.HasActive())
            {
                return -2;//building is under opening
            }
            
            return ContractService.BoostConstruction(construction, currency) ? 0 : -1;
        }

        /// <returns> < 0 if error, 0 if success.</returns>
        public int BoostContract(PlayerBuilding construction)
        {
            return ContractService.BoostContract(construction) ? 0 : -1;
        }

        /// <summary>
        /// Switches the HUD to its editor layout first. If the building has a placed object,
        /// editing starts in Editing mode and the object is focused. Without a placed object, only
        /// the HUD layout changes.
        /// </summary>
        public void MoveConstruction(PlayerBuilding construction)
        {
            var hWindow = WindowService.HUDWindow as uGUI.Windows.uGUIHUDWindow;
            if (hWindow != null)
            {
                hWindow.Layout = uGUI.Windows.HUDWindow.Layout.Editor;
            }

            var editor = Services.Get<INewSceneBuildingEditor>();

            var bm = Services.Get<IBuildingManager>();
            var placing = bm.GetByEntity(construction);
            if (placing == null) return;


            editor.StartEditing(placing, false);
            editor.EditMode = EditMode.Editing;
            placing.Focuser().Focus();
        }

        /// <summary>
        /// Points sceneConstruction at the placing object and rebuilds the move window's command
        /// list. DESTROY is added only when GameEnv.Develop is set. The window receives the live
        /// proxy rather than a fixed value.
        /// </summary>
        public uGUIMoveContextWindow GetMoveContextWindow(IPlacingBuilding placing) {
            sceneConstruction.UseConstant(placing);

            var window = WindowService.MoveContextWindow;
            var contextData = window.Data;
            contextData.ClearCommands();
            if (GameEnv.Develop) contextData.SubmitCommand((NameKey32)"DESTROY", onEditDestroy);
            contextData.SubmitCommand((NameKey32)"CONFIRM", onEditConfirm);
            contextData.SubmitCommand((NameKey32)"REJECT", onEditReject);
            contextData.SubmitCommand((NameKey32)"ROTATE", onEditRotate);
            contextData.SetLiveConstructionObject(sceneConstruction);
            return window;
        }

        /// <summary>
        /// Opens the HUD in its editor layout with the destroy tool selected.
        /// </summary>
        public void DestroyConstruction(PlayerBuilding construction)
        {
            var hWindow = WindowService.HUDWindow as uGUI.Windows.uGUIHUDWindow;
            if (hWindow != null)
            {
                hWindow.Open();
                hWindow.Layout = uGUI.Windows.HUDWindow.Layout.Editor;
                hWindow.Tools.SetMode(HUDWindow.EditMode.Destroy);
            }
        }

        /// <summary>
        /// Fills the building's decor slots randomly, passing 100 and false, and announces the
        /// decor update once the returned future is done. Materials are refreshed right away
        /// without waiting for the fill.
        /// </summary>
        public void DecorateConstruction(PlayerBuilding construction) {
            if (construction == null) return;
            var placing = BuildService.FindObject(construction);
            var wrapper = BuildService.GetWrapper(placing);
            if (wrapper == null) return;

            var future = wrapper.complexBuilding.FillDecorsSlotsRandomly(100.0f, false);
            future.Done(() => { wrapper.DispatchDecorUpdated(); });
            HighlightService.RefreshMaterials(wrapper.RootGameObject);
        }

        public void CollectMoney(PlayerBuilding construction) {
            var uiBuilding = UIBuildingControl.ByEntity(construction);
            uiBuilding.CollectMoney();
        }

        /// <summary>
        /// True when any worker occupies the building or any professional is assigned to it. A null
        /// building or a missing NPC manager gives false.
        /// </summary>
        public bool HasHumanNearby(PlayerBuilding construction) {
            if (construction == null) return false;
            var npcMgr = Services.Get<NpcManager>();
            if (npcMgr == null) return false;

            if (npcMgr.GetWorker(x => x.model.OccupiedBuilding == construction) != null) return true;
            if (npcMgr.GetProfessional(x => x.model.AssignedPlayerBuilding == construction) != null) return true;
            return false;
        }

        /// <summary>
        /// Clears the dictionary, then fills it from three sources in turn, each able to overwrite
        /// the last: the finder entry for this building, the current quest task's construction
        /// objective, and the active layout. Returns false only when no dictionary is given.
        /// Example: a finder Collect event on a building with a contract marks both complete-now
        /// buttons.
        /// </summary>
        public bool GetMotions(IConstructionContextWindow window, Layout activeLayout, IDictionary<ObjectID, MotionObject> motions) {
            if (motions == null) return false;

            motions.Clear();
            var construction = window.Data.Construction;
            var intentCol = IntentService.Collection;
            var finderEntry = intentCol.FinderEntry;
            if (finderEntry != null &&
                finderEntry.playerBuilding == construction) {
                var ev = finderEntry.action.Event;
                switch (ev) {
                    case DropEvent.Upgrade:
                        motions[ObjectID.LaunchUpgrade] = ButtonMotion.Blink;
                        break;
                    case DropEvent.Collect: {
                            if (construction.HasContract()) {
                                motions[ObjectID.CompleteNowCoins] = ButtonMotion.Blink;
                                motions[ObjectID.CompleteNowMoney] = ButtonMotion.Blink;
                            }
                            else {
                                motions[ObjectID.LaunchContract] = ButtonMotion.Blink;
                            }
                            break;
                        }
                }
            }

            var task = IntentService.Task;
            if (task != null) {
                var constructionObj = task.Objective as ConstructionObjective;
                if (constructionObj != null) {
                    var entity = constructionObj.Entity;
                    // The objective matches by building ID. Build adds nothing, and any action not
                    // listed throws ArgumentOutOfRangeException.
                    if (entity.ID == construction.BuildingID) {
                        var action = constructionObj.Action;
                        switch (action) {
                            case ConstractionAction.Build:
                                break;
                            case ConstractionAction.Open:
                                motions[ObjectID.CompleteNowCoins] = ButtonMotion.Blink;
                                motions[ObjectID.CompleteNowMoney] = ButtonMotion.Blink;
                                break;
                            case ConstractionAction.Upgrade:
                                motions[ObjectID.LaunchUpgrade] = ButtonMotion.Blink;
                                break;
                            case ConstractionAction.LaunchContract:
                            case ConstractionAction.LaunchTradeContract:
                                motions[ObjectID.LaunchContract] = ButtonMotion.Blink;
                                break;
                            case ConstractionAction.CollectContractReward:
                                motions[ObjectID.LaunchContract] = ButtonMotion.Blink;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            }

            // construction in progress motions
            switch (activeLayout) {
                // UnderConstruction marks both complete-now buttons whatever the earlier steps
                // set.
                case Layout.UnderConstruction:
                    motions[ObjectID.CompleteNowCoins] = ButtonMotion.Blink;
                    motions[ObjectID.CompleteNowMoney] = ButtonMotion.Blink;
                    break;
            }

            return true;
        }
        /// <summary>
        /// True when the current quest task's objective is an inventory or job objective whose
        /// entity equals the item. With no task it gives false.
        /// </summary>
        public bool HasQuestForEntity(GameEntity item)
        {
            var intent = IntentService.Task;
            if (intent == null) return false;

            var inventory = intent.Objective as InventoryObjective;
            if (inventory != null) {
                if(inventory.Entity.Equals(item)) return true;
            }

            var job = intent.Objective as JobObjective;
            if (job != null) {
                if(job.Entity.Equals(item)) return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same matching as HasQuestForEntity but returns the task itself, or null.
        /// </summary>
        public IQuestTaskEntity GetQuestForEntity(GameEntity item)
        {
            var intent = IntentService.Task;
            if (intent == null) return null;

            var inventory = intent.Objective as InventoryObjective;
            if (inventory != null)
            {
                if (inventory.Entity.Equals(item)) return intent;
            }

            var job = intent.Objective as JobObjective;
            if (job != null)
            {
                if (job.Entity.Equals(item)) return intent;
            }
            return null;
        }
        #endregion
    }
}
