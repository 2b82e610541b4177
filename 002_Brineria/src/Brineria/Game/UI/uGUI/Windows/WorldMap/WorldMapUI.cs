/*
 * Mediates the world map window. It refreshes the model on repaint, forwards map-part clicks to
 * the popup, and carries out visit and buy requests. While the primary tutorial runs, closing is
 * blocked and only parts with a visit-island task open a popup. Opening the window turns off the
 * player HUD elements and closing turns them back on. For automation with the Accurate policy, it
 * visits the island of a pending tutorial task directly.
 */
namespace Brineria.Game.UI.uGUI.Windows.WorldMap
{
    using System;
    using Brineria.Automation;
    using Brineria.Game.Automation;
    using Brineria.Game.Controllers;
    using Brineria.Game.UI.uGUI.Controllers;
    using Brineria.Game.UI.uGUI.Windows.WorldMap.Elements;
    using BRARIMEX.Utility;
    using UI;
    using UnityEngine;
    using UnityEngine.UI;

    public class WorldMapUI : UIMediator<WorldMapView>, IBackTouchReceiver
    {
        protected WorldMapViewModel model = new WorldMapViewModel();
        
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // All four view actions are assigned here; WorldMapView and WorldMapPopupWidget invoke
            // them without null checks.
            view.onClose += CloseHandler;
            view.onPartSeleted += SelectMapPartHandler;
            view.Popup.onVisitClick += VisitClickHandler;
            view.Popup.onBuyClick += BuyMapPartHandler;
        }

        protected override void OnOpened()
        {
            base.OnOpened();
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.None);
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);
        }

        private void CloseHandler()
        {
            // Back touch and the close button both end here, so neither closes the window during
            // the primary tutorial; the contract window is closed along with this one.
            if (!GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
            {
                WindowService.ContractWindow.Close(true);
                this.Close();
            }
        }

        protected override void OnRepaint()
        {
            // UpdateMap also hides the popup, so any repaint closes an open popup.
            model.Update();
            view.UpdateMap(model.mapParts);
            view.@_.CloseButton.SetVisible(!model.Player.Tutorial.IsPrimaryTutorial());
        }

        private void SelectMapPartHandler(MapPartData mapData)
        {
            bool allowTutorialVisit = true;
            if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
            {
                // During the tutorial, only a part whose view has a visitIslandTask can open a
                // popup.
                allowTutorialVisit = view.@_.PartsGroup.GetViewBy(mapData).visitIslandTask != null;
            }

            if (allowTutorialVisit)
            {
                var selectType = model.ProcessClickReaction(mapData);
                // None means the model chose no dialog for this click, so no popup appears.
                if (selectType == WorldMapDialogType.None)
                {
                    return;
                }
                view.ShowPopup(mapData, selectType);
            }
        }

        private void VisitClickHandler(MapPartData mapData)
        {
            var currentCity = GameService.ActivePlayer.City;
            // Visiting the city the player is already in just closes the map.
            if (currentCity.ID == mapData.city.ID)
            {
                CloseHandler();
            }
            else
            {
                if (mapData.isOwnIsland)
                {
                    GameService.Active.GoToMainCity();
                }
                else
                {
                    model.GoToIsland(mapData.city.ID);
                }
            }
        }

        private void BuyMapPartHandler(MapPartData mapData)
        {
            model.BuyIsland(mapData);
        }

        public override bool IsAutomationAvailable()
        {
            return Visible;
        }

        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
        {
            var policy = actor.GetKnownPolicy();
            switch (policy.type)
            {
                case KnownPolicy.Type.Accurate:
                    // The loop only decides on the first part view: a null view, or one with no
                    // pending task, ends the loop and falls back to the base resolution. Otherwise
                    // it visits that part's island and reports success.
                    foreach (var partView in view.@_.PartsGroup.itemViews)
                    {
                        if (partView == null)
                            break;
                        
                        var fakeTask = partView.visitIslandTask;
                        if (fakeTask == null || fakeTask.IsComplete)
                            break;

                        var partData = partView.Data;
                        // The click reaction runs before GoToIsland, as it would for a real click;
                        // its returned dialog type is not used.
                        model.ProcessClickReaction(partData);
                        model.GoToIsland(partData.city.ID);
                        return UnitAction.Success;
                    }

                    break;
            }

            return base.ResolveAutomationBody(actor);
        }

        public void OnBackTouched()
        {
            CloseHandler();
        }
    }
}
