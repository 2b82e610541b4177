/*
 * Renders one collection card: its title, required and charge item lists, main and additional
 * rewards, an optional progress counter and an exchange button. The exchange button is enabled
 * only when the collection is both unlocked and ready, and pressing it passes the card's current
 * data to onExchangeClick. After every SetData the card looks for a quest task whose inventory
 * objective targets this collection. While such a task is incomplete, the card pulses the exchange
 * button's colour and opens a tutorial finger over it; otherwise it tears both down.
 * ReleaseResources clears the nested groups, the reward sprite and the assist.
 */
using Brineria.Automation;
using Brineria.Game.Automation;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Motion;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using System;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Collections.Elements
{
  public class CollectionItem : ItemRenderer<CollectionItemData>, IStaticRenderer
  {
    public readonly CollectionItem.Links @_ = new CollectionItem.Links();
    public Action<CollectionItemData> onExchangeClick;
    /// <summary>
    /// Holds the quest task that CheckAssist found for this card's collection, or null;
    /// UpdateAssist reads it to decide whether to show the assist.
    /// </summary>
    private TaskData assistTask;
    /// <summary>
    /// Holds the finger taken from uGUIRegistry by StartAssist, kept so ReleaseAssist can close it
    /// while this card is still its owner.
    /// </summary>
    protected uGUITutorialFinger finger;

    protected override void OnInitialize()
    {
      base.OnInitialize();
      UILinks.InitLinks(this.@_, this.gameObject);
      
      // The lambda reads Data when the click happens, so it reports whatever SetData last
      // assigned.
      this.@_.ChangeEnabledButton.SubscribeClick((Action)(() => this.onExchangeClick.Invoke(this.Data)));
      this.@_.ChangeEnabledButton.RequireColorBurn = true;
      this.@_.ChangeEnabledButton.RequireColorBlink = true;
      this.@_.ChangeEnabledButton.RequireImageEffect = true;
      EventListener.Trace += e => uGUIEventListener.RouteScrollRectEvent(e);
    }

    public void RenderStatic()
    {
      this.@_.ChangeEnabledButton.Label.SetText(TextService.CollectionUIs.ExchangeButton);
      this.@_.ChangeDisabledButton.Label.SetText(TextService.CollectionUIs.ExchangeButton);
      this.@_.ReadyBadge.Label.SetText(TextService.CollectionUIs.ReadyBadgeLabel);
    }

    public override void SetData(CollectionItemData data)
    {
      base.SetData(data);
      ItemCollectionEntity collection = data.collection;
      this.@_.TitleText.SetText(collection.Localize());
      this.@_.ReadyBadge.GameObject.SetActive(data.isReady);
      this.@_.RequiredItemsDataGroup.SetData(data.RequiredItems);
      this.@_.ChargeItemsDataGroup.SetData(data.ChargeItems);
      this.@_.MainReward.Label.SetText(collection.Award.Item.Localize());
      GameResources.NextOverrideSprite(this.@_.MainReward.Icon, collection.Award.Item.AsObject() as IHaveIcon);
      // Cards without an additional rewards group skip this step, and ReleaseResources makes the
      // same check.
      if (this.@_.AdditionalRewards != null)
        this.@_.AdditionalRewards.SetData(data.AdditionalRewards);
      // Example: an unlocked collection that is not ready gives false, so the disabled button and
      // the normal reward background show; only an unlocked and ready collection shows the enabled
      // button and the gold background.
      bool canExchange = data.isUnlocked && data.isReady;
      this.@_.ChangeEnabledButton.SetVisible(canExchange);
      this.@_.ChangeDisabledButton.SetVisible(!canExchange);
      UnityTools.Activate(this.@_.MainReward.GoldBack, canExchange);
      UnityTools.Activate(this.@_.MainReward.NormalBack, !canExchange);
      this.@_.CountWidget.GameObject.SetActive(data.IsCountedCollection);
      // Counted collections show progress as current over max through NPerM, for example
      // currentCount 3 with maxCount 5; other collections hide the widget.
      if (data.IsCountedCollection)
        this.@_.CountWidget.Value.SetText(TextService.Formatters.NPerM((float) data.currentCount, (float) data.maxCount));
      // CheckAssist must run first because it refreshes assistTask for the new collection, which
      // UpdateAssist then reads.
      this.CheckAssist();
      this.UpdateAssist();
    }

    /// <summary>
    /// Picks the quest task whose objective is an InventoryObjective and whose entity, read as a
    /// collection, is this card's collection. Tasks with any other objective type never match, and
    /// the result can be null.
    /// </summary>
    private void CheckAssist()
    {
      PlayerQuestLog quests = GameService.ActivePlayer.Quests;
      assistTask = quests.FindIntentTaskData(it =>
      {
        InventoryObjective objective = it.TaskEntity.Objective as InventoryObjective;
        if (objective != null)
        {
          ItemCollectionEntity entity;
          objective.Entity.AsCollection(out entity);
          if (entity == Data.collection)
            return true;
        }
        return false;
      });
    }

    /// <summary>
    /// The owner check stops this card from closing a finger whose owner is no longer this card.
    /// The colour motion of the button is stopped and rewound to 0 in every case.
    /// </summary>
    public void ReleaseAssist()
    {
      if (finger != null && this.Equals(finger.owner))
      {
        finger.Close();
        finger.owner = null;
        finger = null;
      }
      this.@_.ChangeEnabledButton.ColorMotion.Stop();
      this.@_.ChangeEnabledButton.ColorMotion.AdvanceTo(0.0f);
    }

    /// <summary>
    /// The assist runs only for a task that was found and is not yet complete; a completed or
    /// missing task releases it.
    /// </summary>
    private void UpdateAssist()
    {
      if (this.assistTask != null && !this.assistTask.IsComplete)
        StartAssist();
      else
        ReleaseAssist();
    }

    /// <summary>
    /// Resumes the colour motion, claims a finger, makes the finger's click run the enabled
    /// button's onClick command, and positions the finger with a function that returns the centre
    /// of the button's screen rect. Because it is a function, the position is read from the button
    /// rather than fixed at this call.
    /// </summary>
    private void StartAssist()
    {
      this.@_.ChangeEnabledButton.ColorMotion.Continue();
      finger = uGUIRegistry.Get<uGUITutorialFinger>();
      finger.owner = this;
      finger.onClick = (() => CommandExtensions.TryExecute(this.@_.ChangeEnabledButton.onClick));
      finger.SetFinger(FingerType.Pulse);
      finger.SetPosition(new FunctionValue<Vector2>(() => UnityTools.RectTransform(this.@_.ChangeEnabledButton.GameObject).GetScreenRect(true).center));
      finger.Open();
    }

    /// <summary>
    /// Frees the nested groups and the main reward sprite override, then drops any assist this card
    /// holds.
    /// </summary>
    public override void ReleaseResources()
    {
      if (this.@_.AdditionalRewards != null)
        this.@_.AdditionalRewards.ReleaseResources();
      this.@_.ChargeItemsDataGroup.ReleaseResources();
      this.@_.RequiredItemsDataGroup.ReleaseResources();
      GameResources.NextOverrideSprite(this.@_.MainReward.Icon, (IHaveIcon) null);
      this.ReleaseAssist();
    }

    public class Links : UILinksStore
    {
      public IUIText TitleText => this.RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc);

      public ButtonLinks ReadyBadge => this.RequireLinks<ButtonLinks>("ready-badge", null);

      public RequirementsDataGroup RequiredItemsDataGroup => this.RequireView<RequirementsDataGroup>("required-items-data-group", null);

      public GameEntityCountConstDataGroup AdditionalRewards => this.RequireView<GameEntityCountConstDataGroup>("additional-rewards", null);

      public CollectionItem.CollectionMainRewardLinls MainReward => this.RequireLinks<CollectionItem.CollectionMainRewardLinls>("main-reward", null);

      public RequirementsDataGroup ChargeItemsDataGroup => this.RequireView<RequirementsDataGroup>("charge-items-data-group", null);

      public AnimatedButton ChangeEnabledButton => this.RequireLinks<AnimatedButton>("change-enabled-button", null);

      public ButtonLinks ChangeDisabledButton => this.RequireLinks<ButtonLinks>("change-disabled-button", null);

      public ButtonLinks CountWidget => this.RequireLinks<ButtonLinks>("count-widget", null);
    }

    /// <summary>
    /// Button links with two extra background objects, gold and normal, looked up by key;
    /// CollectionRequirementItem reuses this class for its backgrounds.
    /// </summary>
    public class CollectionMainRewardLinls : ButtonLinks
    {
      public GameObject GoldBack => this["gold-back"];
      
      public GameObject NormalBack => this["normal-back"];
    }
  }
}
