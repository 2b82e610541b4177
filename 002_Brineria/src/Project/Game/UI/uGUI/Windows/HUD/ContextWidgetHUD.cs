/*
 * Mediates the context HUD: it wires the settings, news-hub and achievements buttons, shows or
 * hides parts of the HUD through shared static ticket sets, and exposes the character and
 * collection widgets to other code. The button handlers do nothing during the primary tutorial.
 * Every direct child of the view follows NotVisibleAll and GameTickets.NotVisibleAllHUDs together,
 * while the left event list follows NotVisibleLeftWidgets. AssistAchievements attaches the shared
 * tutorial finger to the achievements button. The achievements click handler releases that finger
 * if this mediator owns it, then opens the achievements window.
 */
using UnityEngine;
using Brineria;
using Brineria.Game;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Trades;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Collections;
using Brineria.Game.UI.uGUI.Windows.HUD;
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using BRARIMEX;
using BRARIMEX.Utility;
using BRARIMEX.Collections;
using Brineria.MVCS;


namespace Project.Game.UI.uGUI.Windows.HUD
{
    public class ContextWidgetHUD : UIMediator<ContextWidgetHUDView>, IInjectable
    {
        /// <summary>
        /// These ticket sets are static and shared by all users; an active ticket in a set hides
        /// the HUD part that watches it.
        /// </summary>
        public static readonly Tickets NotVisibleLeftWidgets = new Tickets();
        public static readonly Tickets NotVisibleCharWidgets = new Tickets();
        public static readonly Tickets NotVisibleOrder = new Tickets();
        public static readonly Tickets NotVisibleAll = new Tickets();

        protected SettingsService settings;
        /// <summary>
        /// The finger is static, so it is shared across instances. AssistAchievements sets it, and
        /// AchievementsClickHandler releases it.
        /// </summary>
        protected static uGUITutorialFinger tutorialFinger;

        public void Inject(IContext context)
        {
            // UpdateVidgetsVisibility reads settings, so it must be wired before OnInitialize
            // calls that method.
            context.AutoWire(ref settings);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Context.Game.Tie<CompleteTutorialEvent>(evt => UpdateSkipTutorialButton());

            view.links.SettingsButton.SubscribeClick(SettingsClickHandler);
            view.links.NewsHubButton.SubscribeClick(NewsHubClickHandler);
            view.links.AchievementsButton.SubscribeClick(() => AchievementsClickHandler());

            UpdateSkipTutorialButton();

            Context.Game.Tie<AchievementEntity>(AchievementsNotifierEvent.OPEN_ACHIEVEMENT, AchievementsClickHandler);

            // Each watch handle is kept in LazyDisposables. The left event list is visible exactly
            // when NotVisibleLeftWidgets has no active ticket.
            LazyDisposables.Add(NotVisibleLeftWidgets.HasActiveWatch((a, b) => view.links.EventWidgetsList.SetVisible(!NotVisibleLeftWidgets.HasActive())));
            LazyDisposables.Add(NotVisibleCharWidgets.HasActiveWatch(OnVisibleCharWidgetsOnPropertyChanged));
            LazyDisposables.Add(NotVisibleOrder.HasActiveWatch(OnNotVisibleOrderOnPropertyChanged));
            LazyDisposables.Add(NotVisibleAll.HasActiveWatch((a, b) => ChangeVisibilityForAll()));

            LazyDisposables.Add(GameTickets.NotVisibleAllHUDs.HasActiveWatch((a, b) => ChangeVisibilityForAll()));

            Context.Game.Tie<CompleteTutorialEvent>(evt => UpdateVidgetsVisibility());
            UpdateVidgetsVisibility();
        }

        private void OnVisibleCharWidgetsOnPropertyChanged(object a, System.ComponentModel.PropertyChangedEventArgs b)
        {
        }

        private void OnNotVisibleOrderOnPropertyChanged(object a, System.ComponentModel.PropertyChangedEventArgs b)
        {
        }

        private void ChangeVisibilityForAll()
        {
            // One active ticket in either set hides every child. For example, a single
            // NotVisibleAllHUDs ticket hides the HUD even when NotVisibleAll is empty.
            var hudActive = !NotVisibleAll.HasActive() && !GameTickets.NotVisibleAllHUDs.HasActive();
            var trans = view.gameObject.transform;
            for (int i = 0; i < trans.childCount; i++)
            {
                trans.GetChild(i).TrySetActive(hudActive);
            }
        }

        private void UpdateVidgetsVisibility()
        {
            var player = GameService.ActivePlayer;
            var canShowNews = settings.CanShowNews;
            // The news button needs the settings flag, the dynamic-config newsEnabled lock, and
            // the player not being in the primary tutorial.
            canShowNews = canShowNews && GameData.DynamicConfig.locks.newsEnabled && (!player.Tutorial.IsPrimaryTutorial());

            view.links.NewsHubButton.SetVisible(canShowNews);
            view.links.AchievementsButton.SetVisible(!GameService.IsPrimaryTutorial());
        }

        private void AchievementsClickHandler(AchievementEntity specifiedAchievement = null)
        {
            if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
                return;

            // The finger is released only when this mediator owns it; a finger owned by a
            // character widget is left open.
            if (tutorialFinger != null && Equals(tutorialFinger.owner))
            {
                tutorialFinger.owner = null; //for opening a controller, while tutorialFinger have not closed yet
                tutorialFinger.Close();
                tutorialFinger = null;
            }

            WindowService.ContractWindow.Close();
            var achievementsUI = WindowService.AchievementsUI;
            // selected takes the argument, which the plain button subscription leaves null, while
            // OPEN_ACHIEVEMENT passes a specific achievement.
            achievementsUI.selected = specifiedAchievement;
            achievementsUI.Focus();
        }

        private void SettingsClickHandler()
        {
            if (GameService.IsPrimaryTutorial())
                return;

            WindowService.SettingsWindow.SetDirty();
            WindowService.SettingsWindow.Open().ToFront();
        }

        public CharReputationWidget CharLevelup => view.links.CharWidgetController.links.CharLevelup;
        public CharOrderWidget CharOrder => view.links.CharWidgetController.links.CharOrder;

        private void NewsHubClickHandler()
        {
            if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
                return;

            WindowService.NewsHubWindow.Open().ToFront();
        }

        /// <summary>
        /// The skip button is hidden on init and again on each tutorial completion.
        /// </summary>
        private void UpdateSkipTutorialButton()
        {
            view.links.SkipTutorualButton.SetVisible(false);
        }

        /// <summary>
        /// Of the collections that contain the item, are available to the player and are not
        /// Kakamora collections, picks the one with the highest SortIndex, keeping the earlier one
        /// on a tie. For example, SortIndex values 2 and 5 pick 5. destPoint is written only on
        /// success, and the pooled array is returned on every path.
        /// </summary>
        public bool TryShowCollection(GameEntity item, ref IFlyResourceDestenation destPoint)
        {
            bool result = false;
            var player = GameService.ActivePlayer;
            var collections = DynamicArray<ItemCollectionEntity>.Lazy.Get();
            CollectionItemTools.Mono.GetCollectionsByItem(item.ID, player, collections);
            if (collections.Count > 0)
            {
                ItemCollectionEntity oceanfestCollection = null;
                for (var i = 0; i < collections.size; i++)
                {
                    var collection = collections.array[i];
                    if (!collection.IsAvaibaleForPlayer(player))
                    {
                        continue;
                    }
                    if(KakamoraChallengeTools.Mono.IsKakamoraCollection(collection))
                    {
                        continue;
                    }

                    if(oceanfestCollection==null || collection.SortIndex>oceanfestCollection.SortIndex)
                    {
                        oceanfestCollection = collection;
                    }
                }
                if(oceanfestCollection!=null)
                {
                    view.CollectionWidget.Show(oceanfestCollection);
                    destPoint = view.CollectionWidget.GetResourceDestPoint(item);
                    result = true;
                }
                
            }
            DynamicArray<ItemCollectionEntity>.Lazy.Return(collections);
            return result;
        }

        public override bool IsAutomationAvailable()
        {
            // Automation always skips this mediator.
            return false;
        }

        public void AssistAchievements()
        {
            tutorialFinger = uGUIRegistry.Get<uGUITutorialFinger>();
            if (tutorialFinger != null)
            {
                // The position is a function, so the finger tracks the achievements button's
                // current screen-rect center.
                var fingerPositionIconTransorm = new FunctionValue<Vector2>(
                    () => BRARIMEX.Utility.uGUITools.GetScreenRect(view.links.AchievementsButton.GameObject.RectTransform()).center);

                tutorialFinger.SetFinger(FingerType.Pulse);
                tutorialFinger.SetPosition(fingerPositionIconTransorm);
                tutorialFinger.owner = this;
                // The finger's click replays the achievements button's own onClick action.
                tutorialFinger.onClick = () =>
                {
                    view.links.AchievementsButton.onClick.TryExecute();
                };
                tutorialFinger.Open();
            }
        }
    }
}
