/*
 * Draws one trade tab in the task list. It can show a task or an empty slot, a skipped task with
 * its countdown, and a regular (skippable) task or a gold, special one. The tab also reacts to
 * tab-group selection. SetData stores the trade and repaints it. LateUpdate keeps the skip
 * countdown current. Clicks emit a selection request through the dispatcher, and the tab group
 * answers with SELECTED or UNSELECTED events, which switch the frame and background between their
 * selected and unselected variants.
 */
using Brineria.Game.Trades;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Brineria.ResourceSystem;

namespace Brineria.Game.UI.uGUI.Windows.TradingTasks
{
    public class VillageTradeTaskView : ItemRenderer<PlayerTrade>
    {
        public class Links : UILinksStore
        {
            public GameObject CheckMark
            {
                get { return this["check"]; }
            }

            public GameObject SpecialBackground
            {
                get { return this["gold"]; }
            }

            public GameObject RegularBackground
            {
                get { return this["regular"]; }
            }

            public GameObject SkipState
            {
                get { return this["skip-state"]; }
            }

            public GameObject NormalState
            {
                get { return this["normal-state"]; }
            }

            public IUIText SkipTimer
            {
                get { return this.RequireCacheByObject<IUIText>("value-text", UIFactory.GetTextFunc); }
            }

            public ImageQuick HeroIcon
            {
                get { return GetComponentByObject<ImageQuick>("hero-icon"); }
            }

            public GameEntityCountConstDataGroup Rewards
            {
                get { return this.RequireView<GameEntityCountConstDataGroup>("reward"); }
            }

            public GameObject NoTaskState
            {
                get { return this["no-task-state"]; }
            }

            public GameObject TaskState
            {
                get { return this["task-state"]; }
            }

            public GameObject BackGold
            {
                get { return this["back-gold"]; }
            }

            public GameObject BackRegular
            {
                get { return this["back-regular"]; }
            }

            public GameObject BackSelected
            {
                get { return this["back-selected"]; }
            }

            public GameObject FrameGold
            {
                get { return this["frame-gold"]; }
            }

            public GameObject FrameSelected
            {
                get { return this["frame-selected"]; }
            }

            public GameObject FrameRegular
            {
                get { return this["frame-regular"]; }
            }

            public GameObject ScrollIcon
            {
                get { return this["scroll-icon"]; }
            }

            public Animator Animator { get { return RequireComponentByObject<Animator>("animator");} }
        }

        /// <summary>
        /// Holds only the task-state object, which is registered under false, so it is shown when
        /// Data is set.
        /// </summary>
        protected StateCollection states = new ViewCollection();

        /// <summary>
        /// Links are bound to this game object in OnInitialize, and every accessor below depends on
        /// that having happened.
        /// </summary>
        public readonly VillageTradeTaskView.Links _ = new VillageTradeTaskView.Links();

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(this._, gameObject);
            this._.Animator.TryInitialize();
            _.Rewards.RegisterItemViewHandler += (item => { item.valueFormat = ValueFormat.RawNumber; });
            states.SubmitViewState(false, _.TaskState);
            // A click does not select the tab itself. It asks the tab group, and the group replies
            // through the SELECTED and UNSELECTED subscriptions below.
            EventListener.AddEvent(EventTriggerType.PointerClick, ItemClickHandler);
            Dispatcher.Subscribe(TabEvent.SELECTED).ToAction(Select);
            Dispatcher.Subscribe(TabEvent.UNSELECTED).ToAction(Deselect);

            // This has an effect only if Data is already set, because SetSelection ignores null
            // data.
            Deselect();
        }

        protected void Repaint()
        {
            // A null trade hides the task content and skips everything below.
            states.ActivateState(Data == null);

            if (Data == null)
            {
                return;
            }

            var info = Data.MessageInfo();
            GameResources.NextOverrideSprite(_.HeroIcon, info.heroIcon);

            _.SkipState.gameObject.SetActive(Data.IsSkipped);
            _.NormalState.gameObject.SetActive(!Data.IsSkipped);

            // Skippable trades use the regular frame. Non-skippable ones get the gold frame and
            // the scroll icon.
            var isRegular = Data.IsSkippable;
            _.FrameGold.Activate(!isRegular);
            _.FrameRegular.Activate(isRegular);
            _.BackRegular.Activate(true);
            _.ScrollIcon.Activate(!isRegular);

            // The special background appears only for a trade that is neither skipped nor
            // skippable.
            SetSpecialState(Data.IsSkipped || isRegular);

            var rewards = DynamicArray<GameEntityCount>.Lazy.Get();
            // Only rewards that go to the player and are money or XP appear on the tab. Other
            // reward types are left out.
            foreach (var reward in Data.Reward)
            {
                var item = reward.item.entity;
                var isVisible = reward.IsPlayerActor && (item == GameEntity.Money || item == GameEntity.XP);
                if (isVisible)
                {
                    rewards.Add(reward.item);
                }
            }

            _.Rewards.SetData(rewards);
            DynamicArray<GameEntityCount>.Lazy.Return(rewards);
            // The check mark shows on a live, non-skipped trade whose price the player can already
            // pay.
            _.CheckMark.SetActive(!Data.IsSkipped && Data.IsRequirementsMet());
        }

        private void SetSpecialState(bool isRegular)
        {
            _.SpecialBackground.Activate(!isRegular);
            _.RegularBackground.Activate(isRegular);
        }

        /// <summary>
        /// The countdown is refreshed every frame only while the trade is skipped.
        /// </summary>
        protected void LateUpdate()
        {
            if (Data != null && Data.IsSkipped)
            {
                _.SkipTimer.SetText(TextService.Formatters.GetTimeLeft(Data.SkipTimer.TimeLeft));
            }
        }

        public override void SetData(PlayerTrade data)
        {
            base.SetData(data);
            Repaint();
        }

        /// <summary>
        /// Swaps each unselected background and frame for its selected variant. For example, a
        /// selected non-skippable trade shows the selected frame and the gold back, while its gold
        /// frame and regular back are hidden.
        /// </summary>
        private void SetSelection(bool isSelected)
        {
            if (Data == null)
            {
                return;
            }

            _.Animator.TrySetBool("selected", isSelected);

            var isRegular = Data.IsSkippable;
            // A skipped trade uses the no-task object as its normal background instead of the
            // regular back.
            var normalBack = Data.IsSkipped ? _.NoTaskState : _.BackRegular;
            normalBack.Activate(!isSelected);
            _.FrameGold.Activate(!isRegular && !isSelected);
            _.FrameRegular.Activate(isRegular && !isSelected);

            _.FrameSelected.Activate(isSelected);
            _.BackSelected.Activate(isSelected && isRegular);
            _.BackGold.Activate(isSelected && !isRegular);
        }

        public void Select()
        {
            SetSelection(true);
        }

        public void Deselect()
        {
            SetSelection(false);
        }

        private void ItemClickHandler(uGUIEventListener listener)
        {
            // Empty slots cannot be selected.
            if (Data != null)
            {
                Dispatcher.Emit(new TabEvent { tab = this }, TabEvent.ON_SELECTED);
            }
        }
    }
}
