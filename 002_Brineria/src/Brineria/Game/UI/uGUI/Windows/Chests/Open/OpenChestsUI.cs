/*
 * Shows the reward screen after a chest is opened: the view loads the chest model and plays its
 * open animation, reveals the rewards after a delay, and lets the player skip ahead and close.
 * Show must be called before the window opens, because OnOpened passes the stored chest to
 * UpdateView. The view reports the end of the reveal through the AnimationComplete event, and the
 * mediator records it. A click before that jumps to the opened state through SwitchToOpenedState,
 * while later clicks do nothing. The close button, a click outside and the back action all go
 * through CloseHandler, which plays the collect animation, clears the chest and closes after 0.2
 * seconds.
 */
using Brineria.Automation;
using Brineria.Game.Controllers;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Motion;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using Project.Game.UI.uGUI.Controllers;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.ResourceSystem;
using Brineria.Game.UI.Symbols;

namespace Brineria.Game.UI.uGUI.Windows.Chests.Open
{
    public class OpenChestView : View<OpenChestView.Links>, IStaticRenderer
    {
        /// <summary>
        /// Emitted by AnimationCompleteHandler; OpenChestsUI ties to it to learn that the reveal is
        /// done.
        /// </summary>
        public static readonly EventID AnimationComplete = "AnimationComplete";

        /// <summary>
        /// Pending 1.5-second reveal delay, kept so that ReleaseResources and SwitchToOpenedState
        /// can reject it before it fires.
        /// </summary>
        protected Deferred showRewardPromice;

        public class Links : UILinksStore
        {
            public IUIText TitileText
            {
                get
                {
                    return RequireCacheByObject<IUIText>("titile-text", UIFactory.GetTextFunc);
                }
            }

            public RectView3D Chest3D
            {
                get
                {
                    return GetComponentByObject<RectView3D>("icon");
                }
            }

            public IUIText RewardLabelText
            {
                get
                {
                    return RequireCacheByObject<IUIText>("reward-label-text", UIFactory.GetTextFunc);
                }
            }

            public GameEntityCountConstDataGroup RewardsDataGroup
            {
                get
                {
                    return RequireView<GameEntityCountConstDataGroup>("rewards-data-group");
                }
            }

            public Brineria.UI.uGUI.uGUIElement RewardsElement
            {
                get
                {
                    return this["rewards-block"].RequireComponent<Brineria.UI.uGUI.uGUIElement>();
                }
            }

            public AnimatedButton TapToContinueButton
            {
                get
                {
                    return RequireLinks<AnimatedButton>("tap-to-continue-button");
                }
            }
        }

        /// <summary>
        /// Links inside the instantiated chest model rather than the window prefab; they are built
        /// in ChestLoaded.
        /// </summary>
        public class ChestLinker : UILinksStore
        {
            public Animator Animator
            {
                get
                {
                    return RequireComponentByObject<Animator>("chest");
                }
            }

            public GameObject Particles
            {
                get
                {
                    return this["particles"];
                }
            }
        }

        /// <summary>
        /// Null until the chest model has loaded and again after ReleaseResources, so readers must
        /// check it first.
        /// </summary>
        public ChestLinker chestLinks;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The continue button burns and blinks, and clicking it calls NotifyClose.
            var button = this._.TapToContinueButton;
            button.RequireColorBurn = true;
            button.RequireColorBlink = true;
            button.AutoPlayBlink = true;

            button.SubscribeClick(NotifyClose);
        }

        public void RenderStatic()
        {
            this._.TapToContinueButton.Label.SetText(TextService.ChestsUI.ClaimRewardButton);
            this._.RewardLabelText.SetText(TextService.ChestsUI.RewardLabel);
        }

        /// <summary>
        /// The title is the localized item name, or empty when the entity has no item. When
        /// ChestEntity is null, the title and model keep what they showed before and only the
        /// rewards are refreshed.
        /// </summary>
        public void UpdateView(PlayerChest chest)
        {
            var chestInfo = chest.ChestEntity;
            if (chestInfo != null)
            {
                this._.TitileText.SetText(chestInfo.Item != null ? chestInfo.Item.Localize() : string.Empty);
                this._.Chest3D.NextAsset(chestInfo.view3D, ChestLoaded);
            }

            var visData = DynamicArray<GameEntityCount>.Lazy.Get();
            foreach (var reward in chest.Reward)
            {
                visData.Add(reward.item);
            }
            this._.RewardsDataGroup.SetData(visData);
            // Rewards start hidden and are faded in by AnimationCompleteHandler.
            this._.RewardsElement.SetVisible(false);
            DynamicArray<GameEntityCount>.Lazy.Return(visData);

            // Cast to Deferred so it can be rejected through PromiseHelpers.RejectClear if the
            // window closes or the player skips.
            showRewardPromice = PromiseHelpers.Delay(1.5f) as Deferred;
            showRewardPromice.Done(() =>
            {
                AnimationCompleteHandler();
            });
        }

        /// <summary>
        /// Runs either when the delay ends or when SwitchToOpenedState forces it. It fades the
        /// rewards in, restarts the button's color motion from 0, and emits AnimationComplete.
        /// </summary>
        private void AnimationCompleteHandler()
        {
            this._.RewardsElement.AnimateVisibility(true);

            var burnMotion = this._.TapToContinueButton.ColorMotion;
            burnMotion.AdvanceMotionTo(0.0f);
            burnMotion.ContinueMotionOrPlay(true);

            Dispatcher.EmitID(AnimationComplete);
        }

        /// <summary>
        /// Ignores the callback when the target is not a RectView3D, and clears the view when the
        /// resource has no GameObject. Otherwise it instantiates a copy, binds chestLinks to it,
        /// shows it and plays "open".
        /// </summary>
        private void ChestLoaded(Object target, Brineria.ResourceSystem.IResourceInfo resource)
        {
            RectView3D view = target as RectView3D;

            if (view == null)
            {
                return;
            }

            var nextAsset = resource.AsGameObject();
            if (nextAsset == null)
            {
                view.SetNextView(null);

                return;
            }

            GameObject viewObject = MonoBehaviour.Instantiate(nextAsset);
            chestLinks = new ChestLinker();
            chestLinks.InitLinks(viewObject);
            view.SetNextView(viewObject);
            view.Resize();
            view.SetDirty();
            chestLinks.Animator.Play("open");
        }

        /// <summary>
        /// The reveal timer is rejected first so the reveal cannot run on a released view. Then the
        /// 3D view is pointed at an empty asset and cleaned, and only the active reward item views
        /// are released.
        /// </summary>
        public override void ReleaseResources()
        {
            PromiseHelpers.RejectClear(showRewardPromice);
            base.ReleaseResources();
            this._.Chest3D.NextAsset(Brineria.ResourceSystem.AssetUri.Empty);
            this._.Chest3D.CleanView();

            foreach (var itemView in this._.RewardsDataGroup.itemViews)
            {
                if (itemView.Active)
                {
                    itemView.ReleaseResources();
                }
            }

            chestLinks = null;
        }

        /// <summary>
        /// Cancels the pending delay and reveals the rewards at once. If the model has loaded, it
        /// hides the particles and rebinds the animator before jumping to the "stayopen" state.
        /// </summary>
        public void SwitchToOpenedState()
        {
            PromiseHelpers.RejectClear(showRewardPromice);
            AnimationCompleteHandler();

            if (chestLinks != null && chestLinks.Animator != null)
            {
                UnityTools.Activate(chestLinks.Particles, false);
                chestLinks.Animator.Rebind();
                chestLinks.Animator.Play("stayopen");
            }

        }
    }

    public class OpenChestsUI : UIMediator<OpenChestView>, IBackTouchReceiver
    {
        protected override int AutomationPriority
        {
            get { return -1001; }
        }

        protected PlayerChest chest;
        /// <summary>
        /// Reset to false on every open and set to true by the view's AnimationComplete event; it
        /// decides whether a click skips ahead.
        /// </summary>
        protected bool isOpenAnimationComplete;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // A click anywhere on the window is routed to AnyClickHandler.
            this.view.EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, evt => AnyClickHandler());
            this.view.Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);
            this.view.Dispatcher.Tie(OpenChestView.AnimationComplete, AnimationCompleteHandler);
        }

        protected override void OnOpened()
        {
            base.OnOpened();

            // While the window is open the HUD shows only player values; OnClosed restores all
            // elements.
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.PlayerValues);

            this.isOpenAnimationComplete = false;
            this.view.UpdateView(this.chest);
        }

        protected override void OnClosed()
        {
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);
            base.OnClosed();
        }

        private void AnyClickHandler()
        {
            // The chest is null before Show and after CloseHandler, so clicks during the
            // 0.2-second closing delay are ignored.
            if (this.chest == null)
            {
                return;
            }

            if (!this.isOpenAnimationComplete)
            {
                ForceFinishAnimation();
            }
        }

        private void AnimationCompleteHandler()
        {
            this.isOpenAnimationComplete = true;
        }

        private void ForceFinishAnimation()
        {
            this.view.SwitchToOpenedState();
        }

        /// <summary>
        /// The chest is cleared before the delay, which turns later clicks into no-ops. Always
        /// closes the window whether the delay resolves or is rejected.
        /// </summary>
        private void CloseHandler()
        {
            this.view._.RewardsDataGroup.ShowCollectResourceAnimation();
            this.chest = null;
            PromiseHelpers.Delay(0.2f).Always(() => this.Close());
        }

        /// <summary>
        /// Only stores the chest; the screen is filled when the window opens.
        /// </summary>
        public void Show(PlayerChest playerChest)
        {
            this.chest = playerChest;
        }

        protected override void OnClickOut(uGUIEventListener source)
        {
            CloseHandler();
        }

        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
        {
            // Automation finishes the window by pressing the continue button.
            return this.windowUnit.concreteButtonClick.UseButton(this.view._.TapToContinueButton.GameObject);
        }

        #region IBackTouchReceiver
        /// <summary>
        /// Back behaves the same as the close button.
        /// </summary>
        public void OnBackTouched()
        {
            CloseHandler();
        }
        #endregion
    }
}
