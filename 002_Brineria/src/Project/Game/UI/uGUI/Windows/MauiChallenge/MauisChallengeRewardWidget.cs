/*
 * Renders the challenge's main reward panel: the main reward icon, a group of possible rewards and
 * a collect button. RenderStatic fills the fixed localized texts. SetData updates the parts that
 * depend on the view model, and enables and blinks the collect button only when the model says the
 * challenge can be collected. A click on that button does nothing by itself; it emits
 * MauiChallengeView.COLLECT_EVENT on mainDispatcher, so the owner must set mainDispatcher before
 * the first click.
 */
using System;
using UnityEngine.UI;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Project.Game.UI.uGUI.Elements;
using UnityEngine;
using Brineria.UI;
using Brineria.Game.Controllers;
using Brineria.MVCS;
using Brineria.UI.uGUI;
using Brineria.Game.Commands;
using BRARIMEX;
using Brineria.Game;
using Brineria.ResourceSystem;
using Brineria.Data;
using Brineria.Game.UI.Windows;
using Brineria.Game.UI.Windows.MauiChallenge;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Data;
using Project.Game.UI.uGUI.Windows.MauiChallenge;
namespace Project.Game.UI.uGUI.Windows.MauiChallenge
{
    public class MauisChallengeRewardWidget : View<MauisChallengeRewardWidget.RewardswWidgetLinks>, IStaticRenderer
    {
        /// <summary>
        /// Set from outside; the collect button's click handler is the only place that reads it.
        /// </summary>
        public IEventDispatcher mainDispatcher;

        protected Func<bool> canClaimReward = () => false;

        public MauisChallengeRewardWidget()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Binds the link store to this game object so the properties below can resolve their
            // keys before the click subscription uses them.
            UILinks.InitLinks(_, gameObject);
            _.CollectRewardButton.SubscribeClick(() =>
            {
                mainDispatcher.EmitID(MauiChallengeView.COLLECT_EVENT);
            });

        }

        public void SetData(MauiChallengeViewModel model)
        {
            var reward = model.mainReward;
            // AsObject gives the underlying reward object, which is passed as IHaveIcon to choose
            // the sprite for the reward image.
            GameResources.NextOverrideSprite(_.RewardImage, reward.AsObject() as IHaveIcon);
            var possibleRewards = model.possibleRewards;
            _.PossibleRewards.DataGroup.SetData(possibleRewards);
            // One flag drives both calls, so a collectable reward is always both enabled and
            // blinking, and a non-collectable one is neither.
            var isActive = model.CanCollectChallenge();
            _.CollectRewardButton.SetEnabledViewState(isActive);
            _.CollectRewardButton.SetBlinking(isActive);
        }

        /// <summary>
        /// Sets only texts that do not depend on the model, so it needs no SetData call before it.
        /// </summary>
        public void RenderStatic()
        {
            _.PossibleRewards.RewardText.SetText(GameLang.MAUI_CHALLENGE_POSSIBLE_REWARDS_TITLE);
            _.ProgressHint.Label.SetText(GameLang.MAUI_CHALLENGE_REWARD_HINT);
            _.CollectRewardButton.Label.SetText(GameLang.MAUI_CHALLENGE_CLAIM_REWARD);
        }

        public class RewardswWidgetLinks : UILinksStore
        {

            public Image RewardImage
            {
                get { return GetComponentByObject<Image>("reward-image"); }
            }

            public ButtonLinks ProgressHint
            {
                get { return this.RequireLinks<ButtonLinks>("progress-hint"); }
            }

            public SwitchButtonLinks CollectRewardButton
            {
                get { return this.RequireLinks<SwitchButtonLinks>("collect-reward-button"); }
            }

            public PossibleRewardsLinks PossibleRewards
            {
                get { return this.RequireLinks<PossibleRewardsLinks>("possible-rewards"); }
            }

            public class PossibleRewardsLinks : UILinksStore
            {
                public GameEntityConstDataGroup DataGroup
                {
                    get { return this.RequireView<GameEntityConstDataGroup>("data-group"); }
                }

                public IUIText RewardText
                {
                    // The text component is resolved through UIFactory.GetTextFunc and cached
                    // under its key.
                    get { return this.RequireCacheByObject<IUIText>("reward-text", UIFactory.GetTextFunc); }
                }
            }
        }
    }
}
