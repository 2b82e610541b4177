/*
 * Hosts the context panel opened on a player building and decides which sub-window appears for it,
 * based on a layout type worked out from the building by ConstructionInfoLayout. OnInitialize
 * gathers sixteen sub-windows, gives them all this window's view-data dictionary and makes each
 * one's visibility change mark this window dirty. OnRepaint then recomputes the layout and
 * RepaintLayout shows the matching sub-window and hides the others. Static helpers keep one
 * camera-zone ticket each for trade port, storage and locked building layouts and switch them on
 * or off. Automation requests go to the sub-windows in a fixed order before falling back to
 * opening the building.
 */
namespace Brineria.Game.UI.uGUI.Windows {
    using Brineria.Automation;
    using Brineria.Data;
    using Brineria.Game;
    using Brineria.Game.Commands;
    using Brineria.Game.Jobs;
    using Brineria.Game.UI.Data;
    using Brineria.Game.UI.uGUI.Windows.Expand.Territory;
    using Brineria.Game.UI.uGUI.Windows.TradingTasks;
    using Brineria.Game.UI.Windows;
    using Brineria.MVCS;
    using Brineria.UI;
    using Brineria.UI.uGUI;

    using UnityEngine;

    public class uGUIConstructionContextController : uGUIWindow, IConstructionContextWindow {
        /// <summary>
        /// Shared across all instances: each ticket is created on first need and afterwards only
        /// toggled active.
        /// </summary>
        protected static Tickets.Ticket.Lazy tradeZoneTicket;
        protected static Tickets.Ticket.Lazy inventoryZoneTicket;
        protected static Tickets.Ticket.Lazy lockedBuildingZoneTicket;

        protected readonly UILinksStore _ = new UILinksStore();

        protected uGUIConstructionContextButtons buttons;

        protected uGUIContractExecutionWindow contractExecution;

        protected uGUIUnderConstructionWindow underConstruction;

        protected Territory.LockedTerritoryWindow expandTerritory;

        protected CraftContextWindow craft;

        protected Trading.Canoe.TradingCanoeUI tradingCanoe;

        protected VillageTradesUI villageTradeUI;

        protected Trading.World.WorldMarketUI worldMarketUI;

        protected uGUIInventoryWindow inventory;

        protected Chests.ChestsUI chestsUI;

        protected Brineria.Game.UI.Windows.MauiChallenge.MauiChallengeUI challengeUI;

        protected Collections.TuiCollectionsUI tuiCollectionsUi;

        protected Collections.PetCollectionsUI petCollectionsUi;

        protected TimeWidget timeWidget;

        protected Bazaar.CommunityFaleWindow bazaarWindow;

        protected WorldMap.WorldMapUI worldMapUI;

        protected Expand.Territory.LockedBuildingInfoWindow lockedBuildingInfoWindow;

        /// <summary>
        /// Keeps the HUD half-visible while this window is shown; toggled in AnimateVisibility and
        /// OnVisibleChanged.
        /// </summary>
        protected Tickets.Ticket.Lazy halfVisibleHUD = GameTickets.HalfVisibleHUD.GetLazy();

        /// <summary>
        /// Filled in OnInitialize; the order here is the order AnimateVisibilityOfLayouts walks.
        /// </summary>
        public uGUIElement[] layoutObjects;
        /// <summary>
        /// True for TradePort, RawStorage, ProductStorage, BuldingLock and ExpandTerritory layouts,
        /// false otherwise. The pooled layout object is given back on both return paths.
        /// </summary>
        public static bool HasCameraZone(PlayerBuilding construction)
        {
            ConstructionInfoLayout info = ConstructionInfoLayout.Lazy.Get(); {
                info.Construction = construction;
                info.Recalculate();
            }
            switch (info.layout) {
                case ConstructionInfoLayout.LayoutType.TradePort:
                case ConstructionInfoLayout.LayoutType.RawStorage:
                case ConstructionInfoLayout.LayoutType.ProductStorage:
                case ConstructionInfoLayout.LayoutType.BuldingLock:
                case ConstructionInfoLayout.LayoutType.ExpandTerritory: {
                    ConstructionInfoLayout.Lazy.Return(info);
                    return true;
                }
            }
            ConstructionInfoLayout.Lazy.Return(info);
            return false;
        }

        /// <summary>
        /// Works out the layout for the building, then switches on the camera zone that matches it
        /// and switches off the rest.
        /// </summary>
        public static void ActivateCameraZones(PlayerBuilding construction)
        {
            ConstructionInfoLayout info = ConstructionInfoLayout.Lazy.Get(); {
                info.Construction = construction;
                info.Recalculate();
            }
            ActivateCameraZones(info.layout);
            ConstructionInfoLayout.Lazy.Return(info);
        }

        /// <summary>
        /// Passing Empty matches no case, so no ticket is created and all three tickets are set
        /// inactive.
        /// </summary>
        public static void DeactivateCameraZones()
        {
            ActivateCameraZones(ConstructionInfoLayout.LayoutType.Empty);
        }

        /// <summary>
        /// A ticket is created only the first time its layout comes up. The flags set after the
        /// switch leave at most one of the three zones active; any layout other than these three
        /// turns all of them off.
        /// </summary>
        private static void ActivateCameraZones(ConstructionInfoLayout.LayoutType layout)
        {
            switch (layout) {
                case ConstructionInfoLayout.LayoutType.TradePort: {
                    if (tradeZoneTicket.IsEmpty)
                        tradeZoneTicket = uGUIController.Safely(WindowService.TradingCanoeUI).TryZoneUI().TryForceActivation().TryCreateLazy();

                    break;
                }
                case ConstructionInfoLayout.LayoutType.RawStorage:
                case ConstructionInfoLayout.LayoutType.ProductStorage: {
                    if (inventoryZoneTicket.IsEmpty)
                        inventoryZoneTicket = uGUIController.Safely(WindowService.InventoryWindow).View._.TryZoneUI().TryForceActivation().TryCreateLazy();

                    break;
                }
                case ConstructionInfoLayout.LayoutType.BuldingLock: {
                    if (lockedBuildingZoneTicket.IsEmpty)
                        lockedBuildingZoneTicket = uGUIController.Safely(WindowService.LockedBuildingInfoWindow).View._.TryZoneUI().TryForceActivation().TryCreateLazy();

                    break;
                }
            }

            tradeZoneTicket.IsActive = layout == ConstructionInfoLayout.LayoutType.TradePort;
            inventoryZoneTicket.IsActive = layout == ConstructionInfoLayout.LayoutType.RawStorage || layout == ConstructionInfoLayout.LayoutType.ProductStorage;
            lockedBuildingZoneTicket.IsActive = layout == ConstructionInfoLayout.LayoutType.BuldingLock;
        }

        #region Properties
        public ContextWindow Tools {
            get {
                return ContextWindow.Mono;
            }
        }

        public ConstructionContextData Data {
            get {
                return GetLazyViewDataAs<ConstructionContextData>();
            }
        }
        #endregion

        #region Framework
        /// <summary>
        /// Showing only marks the window dirty so the next repaint picks the sub-window; hiding
        /// animates every layout object out straight away.
        /// </summary>
        public override void AnimateVisibility(bool setVisible)
        {
            base.AnimateVisibility(setVisible);

            if (setVisible) {
                SetDirty();
            } else {
                this.AnimateVisibilityOfLayouts(false);
            }
            this.halfVisibleHUD.IsActive = setVisible;
        }

        /// <summary>
        /// Repeats the hide and HUD handling for visibility changes that do not go through
        /// AnimateVisibility.
        /// </summary>
        protected override void OnVisibleChanged()
        {
            base.OnVisibleChanged();

            var visible = Visible;
            if (!visible) {
                this.AnimateVisibilityOfLayouts(false);
            }

            halfVisibleHUD.IsActive = visible;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            #region Links
            UILinks.InitLinks(_, gameObject);
            this.buttons = _.GetComponentByObject<uGUIConstructionContextButtons>("CONTEXT_BUTTONS");
            this.contractExecution = _.GetComponentByObject<uGUIContractExecutionWindow>("CONTRACT_EXECUTION");
            this.underConstruction = _.GetComponentByObject<uGUIUnderConstructionWindow>("UNDER_CONSTRUCTION");
            this.craft = _.GetComponentByObject<CraftContextWindow>("CRAFT_CONTEXT");
            // Each slot keeps a reference that is already set, using Unity's object truth test,
            // and otherwise takes it from the registry or WindowService, so the fields are also
            // filled as a side effect.
            this.layoutObjects = new uGUIElement[16] {
                this.buttons ? this.buttons : (this.buttons = uGUIRegistry.Mono.GetObject<uGUIConstructionContextButtons>()),
                this.contractExecution ? this.contractExecution : (this.contractExecution = uGUIRegistry.Mono.GetObject<uGUIContractExecutionWindow>()),
                this.underConstruction ? this.underConstruction : (this.underConstruction = uGUIRegistry.Mono.GetObject<uGUIUnderConstructionWindow>()),
                this.craft ? this.craft : (this.craft = uGUIRegistry.Mono.GetObject<CraftContextWindow>()),
                this.tradingCanoe ? this.tradingCanoe : (this.tradingCanoe = WindowService.TradingCanoeUI),
                this.worldMarketUI ? this.worldMarketUI : (this.worldMarketUI = WindowService.WorldMarket),
                this.inventory ? this.inventory : (this.inventory = WindowService.InventoryWindow),
                this.villageTradeUI ? this.villageTradeUI : (this.villageTradeUI = WindowService.TradeTasksUI),
                this.chestsUI ? this.chestsUI : (this.chestsUI = WindowService.ChestsUI),
                this.challengeUI ? this.challengeUI : (this.challengeUI = WindowService.MauiChallengeUI),
                this.tuiCollectionsUi ? this.tuiCollectionsUi : (this.tuiCollectionsUi = WindowService.TuiCollectionsUi),
                this.petCollectionsUi ? this.petCollectionsUi : (this.petCollectionsUi = WindowService.PetCollectionsUi),
                this.timeWidget ? this.timeWidget : (this.timeWidget = WindowService.TimeWidget),
                this.bazaarWindow ? this.bazaarWindow : (this.bazaarWindow = WindowService.BazaarWindow),
                this.worldMapUI ? this.worldMapUI : (this.worldMapUI = WindowService.WorldMapUI),
                this.lockedBuildingInfoWindow ? this.lockedBuildingInfoWindow : (this.lockedBuildingInfoWindow = WindowService.LockedBuildingInfoWindow)
            };

            // The locked territory window is not in layoutObjects, so it is not shared data, not
            // animated with the others and does not trigger SetDirty here.
            expandTerritory = WindowService.LockedTerritoryWindow;
            #endregion

            #region Box
            // Every sub-window gets this window's own view-data dictionary, so they all read the
            // same ConstructionContextData this window exposes as Data.
            var sharedData = ViewData.LazyDictionary;
            for (int iElement = 0, nElements = layoutObjects.Length; iElement < nElements; iElement++) {
                var element = layoutObjects[iElement];
                if (element == null)
                    continue;

                // Any sub-window appearing or disappearing marks this window dirty, which leads to
                // another layout pass.
                element.Events.AddEvent(uGUIObject.EVENT_VISIBLE, (o) => {
                    SetDirty();
                });

                element.ViewData.ReplaceDictionary(sharedData);
            }
            #endregion
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Reset on disable so the next time the window opens it is not still limited by a
            // value left from the last use.
            Data.CanDisplayAny = true;
        }

        protected override void OnRepaint()
        {
            // A repaint can come before initialization, and RepaintLayout needs the sub-window
            // references set up there.
            if (!initialized)
                Initialize();

            base.OnRepaint();

            ConstructionInfoLayout info = ConstructionInfoLayout.Lazy.Get(); {
                info.Construction = Data.Construction;
                // The building calculator is pointed at the same construction before the layout is
                // recalculated, and the pooled layout object is given back only after
                // RepaintLayout has used it.
                Data.BuildingCalculator.SetBuilding(Data.Construction);
                info.Recalculate();
            }
            RepaintLayout(info);
            ConstructionInfoLayout.Lazy.Return(info);
        }

        /// <summary>
        /// Each section follows one rule: while the buttons are in a visibility transition, the
        /// sub-window that matches the layout is not shown yet, but sub-windows that do not match
        /// are still hidden. Example: a Craft layout during a button transition leaves craft alone
        /// and hides contract execution.
        /// </summary>
        protected void RepaintLayout(ConstructionInfoLayout info)
        {
            var widgetMode = false;
            // False while the window is closing; only the locked building section uses it.
            var anyAnimating = !closing;

            #region Buttons
            buttons.SetVisible(info.context.HasView);
            if (buttons) widgetMode |= buttons.IsVisibilityTransition;
            #endregion

            #region Contract 
            var showContractExecution = info.layout == ConstructionInfoLayout.LayoutType.ProfitContract;
            if (!widgetMode || !showContractExecution)
                contractExecution.SetVisible(showContractExecution);
            #endregion

            #region Craft
            // Craft and ConstructionContract layouts share the craft window, which is repainted as
            // it is shown.
            var showCraftWindow = info.layout == ConstructionInfoLayout.LayoutType.Craft || info.layout == ConstructionInfoLayout.LayoutType.ConstructionContract;
            if (!widgetMode || !showCraftWindow) {
                craft.SetVisible(showCraftWindow);
                if (showCraftWindow)
                    craft.Repaint(playStart: true);
            }
            #endregion

            #region Trading
            var tradingMode = info.layout == ConstructionInfoLayout.LayoutType.TradePort;
            if (!widgetMode || !tradingMode) {
                // The canoe UI is given the building before it is made visible.
                if (tradingMode)
                    tradingCanoe.Init(Data.Construction);
                tradingCanoe.SetVisible(tradingMode);
            }
            #endregion

            #region Expand Territory
            var expandTerritoryMode = info.layout == ConstructionInfoLayout.LayoutType.ExpandTerritory;
            if (!widgetMode || !expandTerritoryMode) {
                // Opens territory expansion for the first territory under the building being
                // placed that is still locked; if none is locked, or nothing is being placed, no
                // event is sent.
                if (expandTerritoryMode) {
                    var placingBuilding = Data.Construction.GetPlacingBuilding();
                    if (placingBuilding != null) {
                        var allTerritory = GameService.ActivePlayer.City.Map.GetTerritory(placingBuilding);
                        foreach (var terr in allTerritory) {
                            if (GameService.ActivePlayer.City.IsTerritoryUnlocked(terr))
                                continue;

                            Context.Game.Emit(new ShowExpandTerritoryEvent() {
                                construction = placingBuilding.PlayerBuildingEntity,
                                territory = terr.TerritoryEntity
                            });
                            break;
                        }
                    }
                }
                else {
                    WindowService.LockedTerritoryWindow.SetVisible(false);
                }
            }
            #endregion

            #region Village trading
            var villageTradingMode = info.layout == ConstructionInfoLayout.LayoutType.VillageTrade;
            if (!widgetMode || !villageTradingMode)
                villageTradeUI.SetVisible(villageTradingMode);
            #endregion

            #region World market
            var worldTradingMode = info.layout == ConstructionInfoLayout.LayoutType.WorldTrade;
            if (!widgetMode || !worldTradingMode) {
                // The market model is initialized again each time it is shown for a world trade
                // layout.
                if (worldTradingMode)
                    worldMarketUI.model.Initialize();
                worldMarketUI.SetVisible(worldTradingMode);
            }
            #endregion

            #region Raw / Product Storage
            var storageMode = info.layout == ConstructionInfoLayout.LayoutType.RawStorage || info.layout == ConstructionInfoLayout.LayoutType.ProductStorage;
            if (!widgetMode || !storageMode) {
                // A building whose storage type is -1 leaves the inventory's visibility as it is,
                // even when the layout is not a storage layout.
                int storageType = Data.Construction.Building.GetStorageType();
                if (storageType != -1) {
                    if (storageMode)
                        inventory.Data.StorageType = storageType;

                    inventory.SetVisible(storageMode);
                }
            }
            #endregion

            #region Bazaar
            var bazaarMode = info.layout == ConstructionInfoLayout.LayoutType.Bazaar;
            if (!widgetMode || !bazaarMode) {
                bazaarWindow.SetVisible(bazaarMode);
            }
            #endregion

            #region Time Widget And World Map 
            var timeMode = info.layout == ConstructionInfoLayout.LayoutType.TimeControl;
            if (!widgetMode || !timeMode) {
                timeWidget.SetVisible(timeMode);
            }

            var worldMapMode = info.layout == ConstructionInfoLayout.LayoutType.WorldMap;
            if (!widgetMode || !worldMapMode) {
                worldMapUI.SetVisible(worldMapMode);
            }
            #endregion

            #region Chests altar 
            var chestsMode = info.layout == ConstructionInfoLayout.LayoutType.ChestsAltar;
            if (!widgetMode || !chestsMode) {
                chestsUI.SetVisible(chestsMode);
            }
            #endregion

            #region Maui Challenge Altar 
            var challengeMode = info.layout == ConstructionInfoLayout.LayoutType.MauiChallenge;
            if (!widgetMode || !challengeMode) {
                challengeUI.SetVisible(challengeMode);
            }
            #endregion

            #region Collections
            var collectionsMode = info.layout == ConstructionInfoLayout.LayoutType.Collections;
            if (!widgetMode || !collectionsMode) {
                tuiCollectionsUi.SetVisible(collectionsMode);
            }

            var petCollectionsMode = info.layout == ConstructionInfoLayout.LayoutType.PetCollections;
            if (!widgetMode || !petCollectionsMode) {
                petCollectionsUi.SetVisible(petCollectionsMode);
            }
            #endregion

            #region Locked building
            var bulidingLockMode = info.layout == ConstructionInfoLayout.LayoutType.BuldingLock;
            if (!widgetMode || !bulidingLockMode) {
                // The building is handed over even when the window is about to be hidden; it is
                // shown only for a locked-building layout and only while the window is not
                // closing.
                lockedBuildingInfoWindow.building = info.Construction.Building;
                lockedBuildingInfoWindow.SetVisible(bulidingLockMode && anyAnimating);
            }
            #endregion
        }

        /// <summary>
        /// Before initialization there are no layout objects, so nothing happens; empty slots are
        /// skipped.
        /// </summary>
        private void AnimateVisibilityOfLayouts(bool setVisible)
        {
            if (layoutObjects == null)
                return;
            
            for (int iElement = 0, nElements = layoutObjects.Length; iElement < nElements; iElement++) {
                var element = layoutObjects[iElement];
                if (element == null)
                    continue;
                element.AnimateVisibility(setVisible);
            }
        }

        /// <summary>
        /// Sub-windows are asked in this fixed order and the first that resolves an action wins;
        /// the world map and achievements are reached through WindowService. If none resolves, the
        /// building's control is clicked when its hover mode is Open, and the base implementation
        /// supplies the action returned.
        /// </summary>
        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
        {
            IUnitAction action;

            if (this.buttons.TryResolve(actor, out action)) return action;
            if (this.contractExecution.TryResolve(actor, out action)) return action;
            if (this.underConstruction.TryResolve(actor, out action)) return action;
            if (this.expandTerritory.TryResolve(actor, out action)) return action;
            if (this.craft.TryResolve(actor, out action)) return action;
            if (this.tradingCanoe.TryResolve(actor, out action)) return action;
            if (this.villageTradeUI.TryResolve(actor, out action)) return action;
            if (this.worldMarketUI.TryResolve(actor, out action)) return action;
            if (WindowService.WorldMapUI.TryResolve(actor, out action)) return action;
            if (this.chestsUI.TryResolve(actor, out action)) return action;
            if (this.challengeUI.TryResolve(actor, out action)) return action;
            if (this.tuiCollectionsUi.TryResolve(actor, out action)) return action;
            if (this.petCollectionsUi.TryResolve(actor, out action)) return action;
            if (WindowService.AchievementsUI.TryResolve(actor, out action)) return action;
            if (this.inventory.TryResolve(actor, out action)) return action;

            var construction = this.Data.Construction;
            if (construction != null) {
                var control = UIBuildingControl.ByEntity(construction);
                if (control != null && control.GetHoverToDisplay() == HoverType.Open) {
                    control.OnUIClick();
                }
            }

            return base.ResolveAutomationBody(actor);
        }
        #endregion
    }
}
