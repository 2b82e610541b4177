/*
 * Handles a request to expand a territory by checking the territory's conditions. If any city,
 * player-level or quest-completion condition is unmet, it shows the locked-territory window
 * explaining one blocking reason. Otherwise it shows the same window as a purchase offer priced in
 * money. Nothing happens unless CanExecute passes. When the event carries a construction, the
 * purchase window is attached to that construction's focus instead of being focused on its own.
 */
using System;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.Game.UI.uGUI.Windows.Territory;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Data;
using Brineria.Game.UI;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game.Commands
{
    public class ShowTerritoryExpandCommand : EventCommand<ShowExpandTerritoryEvent>
    {
        static ShowTerritoryExpandCommand()
        {
            #region Command Factory
            BRARIMEX.Factory.Initialize(typeof(ShowTerritoryExpandCommand), () => new ShowTerritoryExpandCommand());
            #endregion
        }

        public override void Execute(IEvent evt, ShowExpandTerritoryEvent data)
        {
            // Blocked during the tutorial, in building edit mode and in view modes other than City
            // and Main.
            if (CanExecute() == false)
                return;

            Player player = GameService.ActivePlayer;
            TerritoryEntity territory = data.territory;
            // Each lock starts as Void and records only the first unmet condition of its kind;
            // later unmet conditions of the same kind are ignored.
            TrritoryLockedViewData cityLock = TrritoryLockedViewData.Void;
            TrritoryLockedViewData levelLock = TrritoryLockedViewData.Void;
            TrritoryLockedViewData questLock = TrritoryLockedViewData.Void;

            using (var e = territory.conditions.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    IGameConditionEntity condition = e.Current;

                    CityCondition cityCond = condition as CityCondition;
                    if (cityCond != null)
                        if (cityCond.ConditionType == CityConditionType.TerritoryOpen)
                            if (cityCond.Satisfy(player) == false)
                                if (cityLock.IsVoid)
                                {
                                    string message = TextService.ExpandTerritory.LockAnotherTerritory;
                                    cityLock = new TrritoryLockedViewData()
                                    {
                                        description = message,
                                        hasButton = false,
                                    };
                                }

                    PlayerCondition playerCond = condition as PlayerCondition;
                    if (playerCond != null)
                        if (playerCond.ConditionType == PlayerConditionType.Level)
                            if (playerCond.Satisfy(player) == false)
                                if (levelLock.IsVoid)
                                {
                                    // Example: if the maximum player level were 50, a condition
                                    // value of 60 would show the coming-soon text, while 20 would
                                    // show the lock text for level 20.
                                    string message = playerCond.Value > GameSettingsEntity.MaxPlayerLevel
                                        ? TextService.ExpandTerritory.CommingSoon
                                        : TextService.ExpandTerritory.LockLevel(playerCond.Value);
                                    
                                    // The level lock offers a buy-now button only when the
                                    // territory's coin price is above zero; coinsPrice 0 hides it.
                                    GameEntityCount price = new GameEntityCount(GameEntity.Coins, territory.coinsPrice);
                                    
                                    levelLock = new TrritoryLockedViewData()
                                    {
                                        description = message,
                                        hasButton = price.count > 0,
                                        buttonLabel = TextService.ExpandTerritory.BuyNowButton,
                                        cost = price
                                    };
                                }

                    StaticQuestCondition questCond = condition as StaticQuestCondition;
                    if (questCond != null)
                        if (questCond.ConditionType == QuestConditionType.Complete)
                            if (questCond.Satisfy(player) == false)
                                if (questLock.IsVoid)
                                {
                                    string message = TextService.ExpandTerritory.LockQuest(questCond.QuestEntityId);
                                    questLock = new TrritoryLockedViewData()
                                    {
                                        description = message,
                                        hasButton = false
                                    };
                                }
                }
            }

            TrritoryLockedViewData buyConditions = TrritoryLockedViewData.Void;

            // A city lock wins over a level lock, which wins over a quest lock, regardless of the
            // order of the conditions.
            if (cityLock.IsVoid == false)
                buyConditions = cityLock;
            else
                if(levelLock.IsVoid == false)
                    buyConditions = levelLock;
            else
                if (questLock.IsVoid == false)
                    buyConditions = questLock;

            if (buyConditions.IsVoid == false)
            {
                // Territory and title are filled in here because the lock data built above carries
                // only the description, button and cost.
                buyConditions.territory = territory;
                buyConditions.title = TextService.ExpandTerritory.Title;

                LockedTerritoryWindow ui = WindowService.LockedTerritoryWindow;
                ui.data = buyConditions;

                ui.Focus();
            }
            else
            {
                // All conditions are met, so the window becomes a purchase offer.
                buyConditions = new TrritoryLockedViewData
                {
                    hasButton = true,
                    buttonLabel = TextService.ExpandTerritory.BuyNowButton,
                    title = TextService.ExpandTerritory.Title,
                    description = TextService.ExpandTerritory.OpenDescription,
                    territory = territory
                };

                DynamicArray<GameEntityCount> priceBuffer = DynamicArray<GameEntityCount>.Lazy.Get();
                territory.GetPrice(priceBuffer);

                using (var cost = priceBuffer.GetEnumerator())
                {
                    // Only the Money entry of the price is kept; if several exist the last one
                    // wins, and with none the cost stays at its default.
                    while (cost.MoveNext())
                    {
                        GameEntityCount price = cost.Current;
                        if (price.entity == GameEntity.Money)
                            buyConditions.cost = price;
                    }
                }

                DynamicArray<GameEntityCount>.Lazy.Return(priceBuffer);

                LockedTerritoryWindow ui = WindowService.LockedTerritoryWindow;
                ui.data = buyConditions;

                // Without a construction, the window is simply focused.
                if (data.construction == null)
                {
                    ui.Focus();
                }
                else
                {
                    // A construction without a placing building leaves the data assigned and opens
                    // nothing.
                    IPlacingBuilding building = data.construction.GetPlacingBuilding();
                    if (building != null)
                    {
                        UIConstructionFocus uIConstructionFocus = building.BuildingIconManager.Focuser;
                        // If the building's focuser does not already report being focused, the
                        // command ends here with the window data set but the window not opened.
                        if (uIConstructionFocus.IsFocused == false)
                            return;

                        uIConstructionFocus.Focus();
                        ui.FocusObject.Attach(FocusService.ContextWindowKey);
                        ui.Open(true);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the current view mode, the building editor service from Services and the HUD
        /// tutorial flag.
        /// </summary>
        public bool CanExecute()
        {
            GameViewMode gameViewMode = GameService.Active.View.ViewMode;
            bool isCamValidType = gameViewMode == GameViewMode.City || gameViewMode == GameViewMode.Main;

            INewSceneBuildingEditor exitButton = Services.Get<INewSceneBuildingEditor>();
            return HUDWindow.Mono.IsTutorial == false && exitButton.InEditMode == false && isCamValidType;
        }
    }
}
