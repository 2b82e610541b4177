/*
 * Draws the reputation levelup panel: texts, rewards, hero animation and a progress bar whose fill
 * follows an animated normalized value every frame. The claim button dispatches onComplete for the
 * mediator, and IsAnimationComplete reads that same animated value. During the tutorial it pulses
 * a shared finger pointer over the claim button, and on release it hands the finger back only if
 * this view still owns it.
 */
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.Symbols;
using Brineria.MVCS;
using Brineria.UI;
using Project.Game.UI.uGUI.Controllers;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Levelup
{
    public class ReputationLevelupUIView : View, IStaticRenderer
    {
        public readonly Links _ = new Links();

        public readonly Signal onComplete = new Signal();

        /// <summary>
        /// True once the animated value passes 0.9: for example 0.95 counts as done while 0.9 does
        /// not.
        /// </summary>
        public bool IsAnimationComplete { get { return _.Progress.Prop.Normalized > 0.9f; } }

        protected uGUITutorialFinger finger;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);
            _.ClaimRewardButton.SubscribeClick(onComplete.Dispatch);
        }

        public void RenderStatic()
        {
            _.TitileText.SetText(TextService.ReputationLevelup.Title);
            _.ClaimRewardButton.Label.SetText(TextService.ReputationLevelup.ClaimReward);
            _.RewardTitleText.SetText(TextService.ReputationLevelup.RewardTitleText);
        }

        public virtual void SetupLevelData(IReputationData data)
        {
            _.TitileReachedText.SetText(data.Description);
            _.LevelText.SetText(data.LevelView.ToString());
            _.RewardsDataGroup.SetData(data.Rewards);
            _.AutoscrollElement.Reset();
            _.HeroIcon.SetupProfAnimation(data.ProfId, "calm_pose");
            _.Progress.SetData(data.LevelView, data.Exp);
        }

        public void ShowResourceAnimations()
        {
            _.RewardsDataGroup.ShowCollectResourceAnimation();
        }

        protected void Update()
        {
            // Runs from Update, so the progress bar tracks the animated value every frame.
            _.Progress.OnUpdate();
        }

        public void SetTutorialAssist()
        {
            _.ClaimRewardButton.SetBlinking(true);

            // Looks the finger up once; the Unity bool check also treats a destroyed finger as
            // missing, so it is fetched again.
            if (!finger)
            {
                finger = uGUIRegistry.Get<uGUITutorialFinger>();
            }

            if (finger == null) return;

            // The position is a function rather than a fixed point, so each read gives the
            // button's current screen-rect center even if the layout moves.
            var fingerDestination = new FunctionValue<UnityEngine.Vector2>(() => _.ClaimRewardButton.GameObject.RectTransform().GetScreenRect(true).center);
            finger.owner = this;
            finger.SetFinger(FingerType.Pulse);
            finger.SetPosition(fingerDestination);
            finger.Open();
        }

        public override void ReleaseResources()
        {
            base.ReleaseResources();
            foreach (var item in _.RewardsDataGroup.itemViews)
            {
                item.ReleaseResources();
            }

            _.HeroIcon.CleanView();
            _.ClaimRewardButton.SetBlinking(false);
            // Another window may have taken the shared finger since; only the current owner closes
            // it and clears its owner.
            if (finger == null || !this.Equals(finger.owner)) return;
            finger.owner = null;
            finger.Close();
            finger = null;
        }

        public class Links : UILinksStore
        {
            public IUIText TitileText { get { return RequireCacheByObject<IUIText>("titile-text", UIFactory.GetTextFunc); } }
            public IUIText TitileReachedText { get { return RequireCacheByObject<IUIText>("titile-reached-text", UIFactory.GetTextFunc); } }
            public IUIText LevelText { get { return RequireCacheByObject<IUIText>("level-text", UIFactory.GetTextFunc); } }
            public IUIText RewardTitleText { get { return RequireCacheByObject<IUIText>("reward-title-text", UIFactory.GetTextFunc); } }
            public GameEntityTransferDataGroup RewardsDataGroup { get { return RequireComponentByObject<GameEntityTransferDataGroup>("rewards-data-group"); } }
            public Symbols.AnimatedButton ClaimRewardButton { get { return RequireLinks<Symbols.AnimatedButton>("claim-reward-button"); } }
            public RectView3D HeroIcon { get { return this.GetComponentByObject<RectView3D>("hero-icon"); } }
            public ReputationLevelupProgress Progress { get { return RequireLinks<ReputationLevelupProgress>("progress"); } }
            public Assets.Project.Game.UI.uGUI.Elements.AutoscrollElement AutoscrollElement { get { return RequireComponentByObject<Assets.Project.Game.UI.uGUI.Elements.AutoscrollElement>("items-scroll"); } }
        }

        public class ReputationLevelupProgress : ReputationProgress
        {
            public Project.Game.UI.uGUI.Windows.ReputationLevelup.AnimationProperty Prop { get { return this.RequireComponentByObject<Project.Game.UI.uGUI.Windows.ReputationLevelup.AnimationProperty>("animation-property"); } }

            /// <summary>
            /// level is the level being reached: with level 4, the current label shows 3 and the
            /// next label shows 4; claimed is the experience the bar fills up to.
            /// </summary>
            public void SetData(int level, int claimed)
            {
                claimedExp = claimed;
                CurrentLevel.Value.SetText((level - 1).ToString());
                NextLevel.Value.SetText(level.ToString());
            }

            public void OnUpdate()
            {
                // Scales the claimed experience by the animated fraction, e.g. 0.5 of 200 gives
                // 100; Abs keeps the shown value non-negative.
                var curExp = System.Math.Abs((int)(Prop.Normalized * claimedExp));
                SetProgress(curExp, claimedExp);
                SetNormalizedProgress(Prop.Normalized);

            }

            /// <summary>
            /// Target experience set by SetData and read each frame by OnUpdate.
            /// </summary>
            protected int claimedExp;
        }
    }
}
