/*
 * Shows the congratulation panel of the Maui challenge window: fixed title, subtitle and footer
 * texts, the reward's icon and a posed 3D hero. OnInitialize binds the named child objects, makes
 * a click on the overlay request closing, and sets up the hero once. UpdateState then fills the
 * panel for a given reward, and ReleaseResources clears the hero view and the item image again.
 */
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Controllers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.Game.UI.Windows.MauiChallenge
{
    public class MauiChallengeRewardState : View, IStaticRenderer
    {
        /// <summary>
        /// Named child lookups. UILinks.InitLinks binds them to this object in OnInitialize, so
        /// they must not be read before that.
        /// </summary>
        public readonly Links @_ = new Links();

        protected override void OnInitialize()
        {
            base.OnInitialize();

            UILinks.InitLinks(@_, gameObject);

            uGUIEventListener.Get(@_.Overlay).TrySubscribe(EventTriggerType.PointerClick, _ => NotifyClose());

            Init3DChar();
        }

        void Init3DChar()
        {
            @_.Hero.SetupProfAnimation( GameConstants.MAUI_PROF_ID, "calm_pose");
        }

        public void Clean3DChar()
        {
            // Skipped before initialization, when the hero has never been set up.
            if (!initialized) return;
            @_.Hero.CleanView();
        }

        public void UpdateState(GameEntity reward)
        {
            RenderStatic();

            // A reward whose object has no icon makes the cast yield null, the same value
            // ReleaseResources passes to reset the image, so an earlier icon is not kept.
            var m = reward.AsObject();

            @_.Item.NextOverrideSprite(m as IHaveIcon);
        }

        public override void ReleaseResources()
        {
            base.ReleaseResources();

            @_.Hero.SetNextView(null);
            @_.Item.NextOverrideSprite((IHaveIcon)null);
        }

        public void RenderStatic()
        {
            @_.Title.SetText(GameLang.MAUI_CHALLENGE_CONGRATS_TITLE);
            @_.Subtitle.SetText(GameLang.MAUI_CHALLENGE_CONGRATS_SUBTITLE);
            @_.Footer.SetText(GameLang.MAUI_CHALLENGE_TAP_TO_CONTINUE);
        }

        public class Links : UILinksStore
        {
            public IUIText Title
            {
                get { return RequireCacheByObject<IUIText>("title-txt", UIFactory.GetTextFunc); }
            }

            public IUIText Subtitle
            {
                get { return RequireCacheByObject<IUIText>("subtitle-txt", UIFactory.GetTextFunc); }
            }

            public IUIText Footer
            {
                get { return RequireCacheByObject<IUIText>("footer-txt", UIFactory.GetTextFunc); }
            }

            public GameObject Overlay
            {
                get { return this["overlay"]; }
            }

            public Image Item
            {
                get { return GetComponentByObject<Image>("item-img"); }
            }

            public RectView3D Hero
            {
                get { return RequireComponentByObject<RectView3D>("hero"); }
            }
        }
    }
}
