/*
 * Shows the villager's side of a trade, which is a message text, an animated 3D character,
 * particle effects and a reputation bar for the related profession. SetData hides all of these for
 * skipped trades and otherwise fills them from the trade's message info and the player's matching
 * proficiency. Clicking the bar asks for a level-up while that proficiency is levelling.
 * ShowSuccessTradeAnimations reuses the profession id stored by the last animation load to play a
 * happy pose and trade particles.
 */
using Brineria.Game.Trades;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX.Utility;
using UnityEngine;
using Project.Game.UI.uGUI.Controllers;

namespace Brineria.Game.UI.uGUI.Windows.TradingTasks
{
    public class VillagerTradeMessageView : View<VillagerTradeMessageView.Links>
    {
        /// <summary>
        /// Profession whose animation was loaded last. ShowSuccessTradeAnimations reads it, and
        /// ReleaseResources resets it to -1.
        /// </summary>
        protected int currentProfId;
        /// <summary>
        /// Key of the loaded animation. It is compared against the new key to avoid reloading the
        /// same character.
        /// </summary>
        protected string charAnimationKey;
        protected PlayerTrade playerTrade;

        /// <summary>
        /// Ordered lists of poses passed to the 3D view for the calm state and the success state.
        /// </summary>
        protected readonly string[] calmAnimations = { "calm_pose_trade", "calm_pose" };
        protected readonly string[] successAnimations = { "happy_pose", "calm_pose_trade", "calm_pose" };

        public class Links : UILinksStore
        {
            public IUIText Message
            {
                get { return this.RequireCacheByObject<IUIText>("message-text", UIFactory.GetTextFunc); }
            }

            public RectView3D ReactionView
            {
                get { return this.GetComponentByObject<RectView3D>("3d-view"); }
            }

            public RectView3D ParticleView
            {
                get { return this.GetComponentByObject<RectView3D>("particle-3d-view"); }
            }

            public VillageTradeReputationProgress Reputation
            {
                get { return this.RequireLinks<VillageTradeReputationProgress>("reputation-progress"); }
            }
        }

        public void SetData(PlayerTrade data)
        {
            playerTrade = data;

            ResolveState();

            // Skipped trades stop after the visibility toggle, so no message text or proficiency
            // is read for them.
            if (playerTrade.IsSkipped)
            {
                return;
            }

            UpdateData();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            var bar = _.Reputation;
            // A bar click is ignored when there is no trade, when the profession cannot be found,
            // or when its proficiency is not levelling.
            bar.Dispatcher.Tie(ViewEvent.CLICK, (view) =>
            {
                if (playerTrade == null)
                {
                    return;
                }

                var playerProf = playerTrade.GetProf();
                if (playerProf == null || !playerProf.Proficiency.IsLeveling)
                {
                    return;
                }

                ProfEvent.TRY_LEVEL_UP.Emit(playerProf);
            });
        }

        private void ResolveState()
        {
            var isAvailable = !playerTrade.IsSkipped;

            _.Message.Activate(isAvailable);

            _.ReactionView.gameObject.Activate(isAvailable);
            var bar = _.Reputation;
            bar.SetVisible(isAvailable);
            // Any level-up particle still playing is stopped whenever a new trade is shown.
            bar.LevelupParticle.Stop();
        }

        private void UpdateData()
        {
            var info = playerTrade.MessageInfo();
            _.Message.SetText(TextService.GetText(info.message));
            var key = info.profId.GetKey(calmAnimations);
            // The character is reloaded when the animation key changes. During the primary
            // tutorial it is always reloaded, even when the key is unchanged.
            if (charAnimationKey != key || GameService.IsPrimaryTutorial())
            {
                currentProfId = info.profId;
                charAnimationKey = _.ReactionView.SetupProfAnimation(info.profId, calmAnimations);
            }

            var player = GameService.ActivePlayer;
            var staff = player.Staff;
            var prof = staff.GetProf(info.profId);
            var proficiency = prof.Proficiency;

            var bar = _.Reputation;
            bar.prof = proficiency;
            // Progress is the XP offset within the current level measured against the offset
            // needed for the next level.
            bar.SetProgress(proficiency.OffsetXP, proficiency.GetNextLevelOffsetXP());
            bar.CurrentLevel.Value.SetText(proficiency.Level.ToString());

            bar.UpdateLeveupState();
        }

        public void ShowSuccessTradeAnimations()
        {
            // Switches to the success poses for the profession that was loaded last.
            charAnimationKey = _.ReactionView.SetupProfAnimation(currentProfId, successAnimations);
            var particleResource = Resources.Load<GameObject>("people_items/trade_particles");
            var particleObject = particleResource.Clone();
            // If the particle prefab cannot be cloned, the method stops here and the character
            // animation alone still plays.
            if (particleObject == null)
            {
                return;
            }

            _.ParticleView.SetNextView(particleObject);
            _.ParticleView.SetDirty();
        }

        /// <summary>
        /// Resets the cached profession and key, and empties both 3D views after the base release.
        /// </summary>
        public override void ReleaseResources()
        {
            base.ReleaseResources();

            currentProfId = -1;
            charAnimationKey = string.Empty;
            _.ReactionView.CleanView();
            _.ParticleView.CleanView();
        }
    }
}
