/*
 * Mediates the chests window between its view and a ChestsUIViewModel. View clicks are forwarded
 * to the model, and the model's ready, launched and opened events repaint the window or show
 * results. When a chest is opened, a reward splash is shown, and a placeholder entry sits in the
 * window system queue until that splash closes. After the splash closes, the chests window closes
 * itself if no unopened chest remains. Every close path runs through CloseHandler. CloseHandler
 * does nothing during the primary tutorial; otherwise it also closes the contract window and
 * clears UI focus. While the window is open, the player HUD shows only the player values.
 */
using System;
using System.Collections.Generic;
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.Controllers;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows.Chests.Elements;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Windows.RewardSplash;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Chests
{
    public class ChestsUI : UIMediator<ChestsUIView>, IBackTouchReceiver
    {
        public ChestsUIViewModel model = new ChestsUIViewModel();
        
        protected override void OnInitialize()
        {
            base.OnInitialize();
            
            view.onClose += CloseHandler;
            // When a chest becomes ready or is launched, the whole window is repainted rather than
            // a single item view.
            model.onChestReady += chestData => OnRepaint();
            model.onChestLaunched += chestData => OnRepaint();
            model.onChestOpened += ChestOpenedHandler;
            model.onLockedByAnotherChest += LockedByAnotherChestHandler;

            // Open and speedup clicks from any chest item are passed straight to the model, which
            // reports its results back through the events above.
            view.onOpenChestClick += chestData =>
            {
                model.OpenChest(chestData);
            };
            
            view.onSpeedupChestClick += chestData =>
            {
                model.SpeedupChest(chestData);
            };
        }

        /// <summary>
        /// Shows a dialog brought to the front, raised when the model refuses to open a chest
        /// because another chest is in the way.
        /// </summary>
        private void LockedByAnotherChestHandler()
        {
            WindowService.InfoDialogWindow
                .SetTexts(TextService.ChestsUI.CantOpenChestTitle, TextService.ChestsUI.CantOpenChestLockedByAnother)
                .SetButton(ButtonType.Blue, TextService.ChestsUI.CantOpenChestButton)
                .Open()
                .ToFront();
        }



        /// <summary>
        /// Marks the window dirty, fills the reward splash with the opened chest and opens it at
        /// the front. The queue and close-event steps below run only if the splash actually became
        /// active.
        /// </summary>
        private void ChestOpenedHandler(PlayerChest chestData)
        {
            SetDirty();

            var splash = WindowService.RewardsSplash;
            splash.SetChestState(chestData);
            splash
                .Open(true)
                .ToFront();
            
            if (splash.IsActive)
            {
                // The entry has priority -999 and an empty Func. It is completed only when the
                // splash raises its close event.
                var dummy = new GameQueueObject
                {
                    Priority = -999,
                    Context = splash,
                    Func = o =>
                    {
                        
                    }
                };
            
                WindowSystem.Mono.Queue.Enqueue(dummy);
            
                // On splash close, the queue entry is completed first and then the window checks
                // whether it should close.
                splash.Events.AddEvent(uGUIObject.EVENT_CLOSE, o =>
                {
                    dummy.Complete();
                    CloseIfEmpty();
                }, BRARIMEX.EventList.Extra.YOLO);
            }
        }

        /// <summary>
        /// The window counts as empty when every slot is null or already opened. For example, slots
        /// [null, opened, unopened] keep it open, while [null, opened] close it through
        /// CloseHandler, which still does nothing during the primary tutorial.
        /// </summary>
        private void CloseIfEmpty()
        {
            var empty = true;
            
            foreach (var chest in model.chests)
            {
                if (chest == null)
                {
                    continue;
                }
                if (chest.IsOpened)
                {
                    continue;
                }

                empty = false;
                break;
            }
            
            if (empty)
            {
                CloseHandler();
            }
        }

        /// <summary>
        /// Refreshes the model before the view reads model.chests, so the item views show the
        /// updated chest list.
        /// </summary>
        protected override void OnRepaint()
        {
            base.OnRepaint();

            model.Update();
            view.SetChests(model.chests);
        }

        /// <summary>
        /// Returns early during the primary tutorial, so close clicks, click-outs, back touches and
        /// CloseIfEmpty all leave the window open then.
        /// </summary>
        public void CloseHandler()
        {
            if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
            {
                return;
            }
            
            Close(true);
            WindowService.ContractWindow.Close(true);
            FocusService.Mono.UI.Blur();
        }

        /// <summary>
        /// A reward splash still showing is closed when this window is disabled, so it does not
        /// outlive the window.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            if (WindowService.RewardsSplash.isActiveAndEnabled)
            {
                WindowService.RewardsSplash.Close(true);
            }
        }


        protected override void OnClickOut(uGUIEventListener source)
        {
            base.OnClickOut(source);
            CloseHandler();
        }

        /// <summary>
        /// The HUD is cut down to player values while the window is open and restored to all
        /// elements in OnClosed.
        /// </summary>
        protected override void OnOpened()
        {
            base.OnOpened();
            
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.PlayerValues);
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);
        }

        /// <summary>
        /// Picks the first chest item whose enabled state is active in the hierarchy and whose
        /// open/claim button is active, and clicks that button. If no item qualifies, it clicks the
        /// window's close button instead.
        /// </summary>
        protected override global::Brineria.Automation.IUnitAction ResolveAutomationBody(global::Brineria.Automation.IAutomationActor actor)
        {
            IEnumerable<ChestItemView> items = view._.ItemsDataGroup.itemViews;
            
            foreach (var itemView in items)
            {
                if (itemView._.EnabledState.GameObject.activeInHierarchy == false)
                    continue;

                var openableButton = itemView._.EnabledState._.OpenClaimButton;
                var openableActive = openableButton.GameObject.activeInHierarchy;
                
                if (openableActive)
                {
                    return windowUnit.concreteButtonClick.UseButton(openableButton.GameObject);
                }
            }

            return windowUnit.concreteButtonClick.UseButton(view._.CloseButton.GameObject);
        }
        
        /// <summary>
        /// Back input follows the same path as the close button, including the tutorial check.
        /// </summary>
        public void OnBackTouched()
        {
            CloseHandler();
        }
    }
}
