/*
 * Shows the details panel for one selected trade, which is in one of two modes. A skipped trade
 * shows the skip state with a live countdown and a speed-up price. A normal trade shows its
 * requirements, its visible rewards, the confirm and skip buttons, and an optional tutorial finger
 * that points at the confirm button. SetData picks the mode and fills it. LateUpdate then
 * refreshes the timer and price every frame while the trade stays skipped. ReleaseResources clears
 * the reward item views and gives up the shared finger, but only if this view still owns it.
 */
using Brineria.Game.Trades;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.UI;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.TradingTasks
{
    public class VillageTradeDetailsWindowView : View<VillageTradeDetailsWindowView.Links>, IStaticRenderer
    {
        /// <summary>
        /// Tutorial finger taken from the shared registry in ResolveAssitState. It is non-null only
        /// while this view has claimed it, and ReleaseFinger clears it.
        /// </summary>
        protected uGUITutorialFinger finger;

        public class Links : UILinksStore
        {
            public IUIText Title
            {
                get
                {
                    return this.RequireCacheByObject<IUIText>(
                        "TITLE", UIFactory.GetTextFunc);
                }
            }

            public IUIText RewardTitle
            {
                get
                {
                    return this.RequireCacheByObject<IUIText>(
                        "REWARD_TITLE", UIFactory.GetTextFunc);
                }
            }

            public AnimatedButton ConfirmButton
            {
                get { return this.RequireLinks<AnimatedButton>("CONFIRM-BUTTON"); }
            }

            public AnimatedButton SkipButton
            {
                get { return this.RequireLinks<AnimatedButton>("SKIP-BUTTON"); }
            }

            public AnimatedButton CloseButton
            {
                get { return this.RequireLinks<AnimatedButton>("CLOSE-BUTTON"); }
            }

            public VillageTradeRequirementsDataGroup Requirements
            {
                get { return this.RequireView<VillageTradeRequirementsDataGroup>("REQUIREMENTS"); }
            }

            public GameEntityTransferConstDataGroup Rewards
            {
                get { return this.RequireView<GameEntityTransferConstDataGroup>("REWARDS"); }
            }

            public AnimatedButton SpeedupSkipButton
            {
                get { return this.RequireLinks<AnimatedButton>("SPEEDUP-SKIP-BUTTON"); }
            }

            public IUIText SkipText
            {
                get
                {
                    return this.RequireCacheByObject<IUIText>(
                        "SKIP-TIME-TEXT", UIFactory.GetTextFunc);
                }
            }

            public GameObject NormalState
            {
                get { return this["NORMAL-STATE"]; }
            }

            public GameObject SkipState
            {
                get { return this["SKIP-STATE"]; }
            }

            /// <summary>
            /// Enables the image effect on the confirm and skip buttons once, after the base links
            /// are set up.
            /// </summary>
            public override void Initialize()
            {
                base.Initialize();
                ConfirmButton.RequireImageEffect = true;
                SkipButton.RequireImageEffect = true;
            }
        }

        /// <summary>
        /// Last trade passed to SetData. LateUpdate reads it every frame to decide whether the skip
        /// countdown needs refreshing.
        /// </summary>
        public PlayerTrade PlayerTrade { get; private set; }

        public void SetData(PlayerTrade playerTrade, bool isAssisted)
        {
            PlayerTrade = playerTrade;

            // The state toggle runs first so that only the controls for the active mode are
            // visible. The branches below then fill only that mode's widgets.
            ResolveState(playerTrade.IsSkipped);

            if (playerTrade.IsSkipped)
            {
                // For a skipped trade only the speed-up button and its label are set up.
                // Requirements, rewards and the finger are left as they were.
                this._.SpeedupSkipButton.GameObject.SetActive(true);
                this._.SpeedupSkipButton.Label.SetText(TextService.TradeTask.DetailsSpeedupButton);
            }
            else
            {
                _.Requirements.SetData(playerTrade.Price);
                var isRequirementsMet = playerTrade.IsRequirementsMet();
                // The confirm button blinks only when the player already meets the price, as a
                // hint that the trade can be completed now.
                _.ConfirmButton.SetBlinking(isRequirementsMet);

                // Rewards are collected into a pooled array and handed back to the pool straight
                // after the rewards group has consumed it, so the group must not keep a reference
                // to that array.
                var rewards = DynamicArray<GameEntityTransfer>.Lazy.Get();
                playerTrade.GetVisibleRewards(rewards);
                _.Rewards.SetData(rewards);
                DynamicArray<GameEntityTransfer>.Lazy.Return(ref rewards);

                _.SkipButton.GameObject.SetActive(playerTrade.IsSkippable);
                // Only normal, non-skipped trades can start the tutorial finger.
                ResolveAssitState(isAssisted);
            }
        }

        /// <summary>
        /// Reuses the skip-state layout to show a "no tasks" message. The speed-up button is
        /// hidden, so that layout offers no action.
        /// </summary>
        public void SetupNoQuestsButton()
        {
            ResolveState(true);
            _.SpeedupSkipButton.GameObject.SetActive(false);
            // LateUpdate overwrites this text whenever PlayerTrade is set and skipped, so the
            // message stays only while there is no skipped trade.
            _.SkipText.SetText(TextService.TradeTask.NoTasks);
        }

        /// <summary>
        /// Exactly one of the two state roots is active. For example, true shows SKIP-STATE and
        /// hides NORMAL-STATE.
        /// </summary>
        private void ResolveState(bool isSkipped)
        {
            _.SkipState.gameObject.SetActive(isSkipped);
            _.NormalState.gameObject.SetActive(!isSkipped);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Requirement items show how many of each item the player owns, so the player can
            // compare owned counts against the price.
            _.Requirements.RegisterItemViewHandler += (view => { view.showHaveCount = true; });
            // Reward items hide the owned count and the hint, and print values as raw numbers.
            _.Rewards.RegisterItemViewHandler += (view =>
            {
                view.showHaveCount = false;
                view.HintEnabled = false;
                view.valueFormat = ValueFormat.RawNumber;
            });
        }

        /// <summary>
        /// Writes the fixed texts, which do not depend on the selected trade.
        /// </summary>
        public void RenderStatic()
        {
            _.Title.SetText(TextService.TradeTask.DetailsTitle);
            _.RewardTitle.SetText(TextService.TradeTask.DetailsRewardTitle);
            _.ConfirmButton.Label.SetText(TextService.TradeTask.ConfirmTradeButton);
        }

        public override void ReleaseResources()
        {
            base.ReleaseResources();
            // Each reward item view is released on its own, after the base release.
            foreach (var rewardsView in _.Rewards.itemViews)
            {
                rewardsView.ReleaseResources();
            }

            ReleaseFinger();
        }

        /// <summary>
        /// The finger object is shared. The check on owner means this view closes and detaches the
        /// finger only while it is still the owner, so a finger claimed by another owner is left
        /// alone.
        /// </summary>
        public void ReleaseFinger()
        {
            if (finger != null && this.Equals(finger.owner))
            {
                finger.Close();
                finger.owner = null;
                finger = null;
            }
        }

        /// <summary>
        /// Runs every frame while a skipped trade is shown, because both the remaining time and the
        /// coin price to force completion change as the timer runs down.
        /// </summary>
        protected void LateUpdate()
        {
            if (PlayerTrade != null && PlayerTrade.IsSkipped)
            {
                var timeLeft = PlayerTrade.SkipTimer.TimeLeft;
                _.SkipText.SetText(TextService.TradeTask.DetailsSkipTimer(timeLeft));

                var coinsPriceToSkip = PlayerTrade.SkipTimer.GetCoinsPriceToForce();
                _.SpeedupSkipButton.Value.SetText(coinsPriceToSkip.ToString());
            }
        }

        /// <summary>
        /// The finger appears only during the primary tutorial and when the caller asked for
        /// assistance. Clicking the finger runs the confirm button's own click handler, so it goes
        /// through the same path as a real press.
        /// </summary>
        private void ResolveAssitState(bool isAssist)
        {
            var player = GameService.ActivePlayer;
            if (player.Tutorial.IsPrimaryTutorial() && isAssist)
            {
                finger = uGUIRegistry.Get<uGUITutorialFinger>();
                finger.onClick = (() => { _.ConfirmButton.onClick.TryExecute(); });
                finger.owner = this;
                // The position is passed as a function rather than as a fixed point, so it is read
                // from the confirm button's current screen rect.
                var getCenterFigner = new FunctionValue<Vector2>(() =>
                    _.ConfirmButton.GameObject.RectTransform().GetScreenRect().center);
                finger.SetFinger(FingerType.Pulse);
                finger.SetPosition(getCenterFigner);
                finger.Open();
            }
        }
    }
}
