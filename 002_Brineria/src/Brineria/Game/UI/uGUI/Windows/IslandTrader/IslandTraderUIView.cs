/*
 * Builds the island trader window: the trader's profession title and icon, a level slot with
 * reputation progress, and a list of trade rows. Each row's state callbacks are wired to the
 * window's four Action fields, so a controller only needs to assign those. SetData fills the whole
 * list, UpdateItem replaces one row, and ShowCollectResourceAnimation flies the reward and
 * reputation icons from a finished trade's row toward the HUD. The level slot also serves as the
 * landing point for flying reputation.
 */
namespace Brineria.Game.UI.uGUI.Windows.IslandTrader;

using System;
using Game.UI.uGUI.Windows.IslandTrader.Elements;
using Game.Trades;
using Game.UI.Symbols;
using Brineria.UI;
using Brineria.Game.UI.uGUI.Elements;
using ResourceSystem;
using BRARIMEX.Utility;
using BRARIMEX.Collections;
using UnityEngine;
using Project.Game.UI.uGUI.Windows;
using Project.Game.UI.uGUI.Windows.HUD;
using Project.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows.WorldMap;
using Brineria.ResourceSystem;


public class IslandTraderUIView : View, IStaticRenderer, IFlyResourcesReceiver
{
    public Action<PlayerTraderTrade> onBuyClick;
    public Action<PlayerTraderTrade> onSellClick;
    public Action<PlayerTraderTrade> onSpeedupClick;
    public Action<PlayerTraderTrade> onSkipClick;

    public readonly Links _ = new Links();

    public IslandTraderUIView()
    {
    }
    
    protected override void OnInitialize()
    {
        base.OnInitialize();
        
        UILinks.InitLinks(_, gameObject);

        _.CloseButton.SubscribeClick(NotifyClose);
        
        // Runs for each row view the group registers; the wrappers read the window's action fields
        // at click time, so actions assigned after initialization still reach the controller.
        _.ItemsDataGroup.RegisterItemViewHandler += (item) =>
        {
            item._.BuySellState.onBuyClick = data => { onBuyClick(data); };
            item._.BuySellState.onSellClick = data => { onSellClick(data); };
            item._.BuySellState.onSkipClick = data => { onSkipClick(data); };
            item._.CooldownState.onSpeedupClick = data => { onSpeedupClick(data); };
        };
    }

    public void RenderStatic()
    {
        _.TraderHelloLabel.SetText(TextService.IslandTraderUI.TraderIslandHelloLabel);
    }

    /// <summary>
    /// Only rows whose trade is the given one animate. The reward item flies from its widget only
    /// for Buy trades, while reputation flies from the reputation icon for every matching row.
    /// </summary>
    public void ShowCollectResourceAnimation(PlayerTrade trade)
    {
        foreach (var item in _.ItemsDataGroup.itemViews)
        {
            if (!IsValidItem(item, trade)) continue;
            
            var buySellLinks = item._.BuySellState._;
            
            var link = buySellLinks.ItemWidget;
            var resourceData = link.Data;
            var fromPoint = UnityTools.CenterPoint(UnityTools.TryRectTransform(link));
            if (item.Data.tradeType == ItemTradeType.Buy)
            {
                Burst(fromPoint, resourceData);
            }

            var reputationLink = buySellLinks.ReputationWidget;
            fromPoint = UnityTools.CenterPoint(UnityTools.TryRectTransform(reputationLink.Icon));

            // The reputation amount comes from the trade's trader data, not from the row's widget.
            var reward = trade.GetTraderData().GetTraderReputationReward();
            resourceData = new GameEntityCount(GameEntity.Reputation, reward);
            Burst(fromPoint, resourceData);
        }
    }

    /// <summary>
    /// Skips the flight when the HUD has no destination for the entity, or when that destination
    /// has no transform.
    /// </summary>
    private void Burst(Vector3 from, GameEntityCount resource) 
    {
        uGUIFlyingResources receiver = WindowService.FlyResources;
        IFlyResourceDestenation to = WindowService.PlayerPropertiesHUD.GetDestenationPoint(resource.entity, this);
        if (to != null && to.DestenationTransform != null) 
        {
            receiver.Burst(resource, from, to, 0.15f, 2f, true);
        }
    }

    /// <summary>
    /// Matches by comparing the row's PlayerTrade with the given trade using ==; rows without a
    /// view or without data never match.
    /// </summary>
    private bool IsValidItem(IslandTradeItemView item, PlayerTrade trade)
    {
        if (item == null) return false;
        if (item.Data == null) return false;

        if (item.Data.PlayerTrade != trade) return false;
        return true;
    }

    /// <summary>
    /// When updateReputation is false the progress bar keeps its current values; the title, icon
    /// and level label are always rewritten.
    /// </summary>
    public void SetData(PlayerTraderPresence data, bool updateReputation)
    {
        var prof = data.GetProf();
        var profLevel = data.GetProficiency();
        _.TitleText.SetText(TextService.IslandTraderUI.Title(prof.Localize()));
        GameResources.NextOverrideSprite(_.CharSlot.Icon, prof.GetProfCircleIcon());

        if (updateReputation)
        {
            _.CharSlot.SetProgress(profLevel.OffsetXP, profLevel.GetNextLevelOffsetXP());
        }
        
        _.CharSlot.Label.SetText(profLevel.Level.ToString());

        // Trades lacking a PlayerTrade or a Price are not shown. A pooled array holds the filtered
        // list and goes back to the pool right after the group receives it.
        var array = DynamicArray<PlayerTraderTrade>.Lazy.Get();
        foreach (var trade in data.Trades)
        {
            if (trade.PlayerTrade == null) continue;
            if (trade.PlayerTrade.Price == null) continue;
            array.Add(trade);
        }

        _.ItemsDataGroup.SetData(array);
        DynamicArray<PlayerTraderTrade>.Lazy.Return(array);
    }

    /// <summary>
    /// Replaces the stored item and refreshes its view in place; itemIndex must be a valid row
    /// index, for example 0 for the first shown trade.
    /// </summary>
    public void UpdateItem(int itemIndex, PlayerTraderTrade data)
    {
        _.ItemsDataGroup.items[itemIndex] = data;
        _.ItemsDataGroup.itemViews[itemIndex].SetData(data);
    }

    public override void ReleaseResources()
    {
        base.ReleaseResources();
        
        // Clears the profession icon before releasing each row's sprites.
        GameResources.NextOverrideSprite(_.CharSlot.Icon, null);

        foreach (var item in _.ItemsDataGroup.itemViews)
        {
            item.ReleaseResources();
        }
    }

    /// <summary>
    /// Only the reputation entity lands on the level slot; null is returned for any other entity.
    /// </summary>
    public IFlyResourceDestenation GetDestenationPoint(GameEntity item)
    {
        if (item.ID == GameEntity.REPUTATION_ID) return _.CharSlot;
        return null;
    }

    #region [Link-class]
    public class Links : UILinksStore
    {
	    public IUIText TitleText => RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc);
        public AnimatedButton CloseButton => RequireLinks<AnimatedButton>("close-button");
        public ReputationDestenation CharSlot => RequireLinks<ReputationDestenation>("char-slot");
        public IUIText TraderHelloLabel => RequireCacheByObject<IUIText>("trader-hello-label", UIFactory.GetTextFunc);
        public IslandTraderDataGroup ItemsDataGroup => RequireView<IslandTraderDataGroup>("items-data-group");
        
        /// <summary>
        /// Progress bar in the level slot that doubles as the landing point for flying reputation.
        /// </summary>
        public class ReputationDestenation : FilledProgressBar, IFlyResourceDestenation 
        {
            protected float current;
            protected float max;

            public Action<int> FinishCallback { get; private set; }
            public BRARIMEX.ILiveValue<Vector3> DestenationPoint { get; private set; }
            public RectTransform DestenationTransform { get; protected set; }
            public virtual GameObject Dest => this["level-icon"];
            public ReceiveItemHudAnimation Anination => UnityTools.RequireComponent<ReceiveItemHudAnimation>(Dest);

		    public override void Initialize()
            {
                base.Initialize();
                FinishCallback = (a) =>{};

                // The landing transform and point are taken from the "level-icon" child when the
                // bar is initialized.
                DestenationTransform = UnityTools.TryRectTransform(Dest);
                DestenationPoint = BRARIMEX.LiveValue.Create(UnityTools.CenterPoint(DestenationTransform));

                // When a flight lands, this plays the icon animation and adds the count to the
                // stored progress: at 90/100, receiving 15 sets 105/100, and the text switches to
                // the level-up message.
                FinishCallback = count => 
                {
                    Anination.Play();
                    SetProgress(current + count, max);
                };
            }
            
            public override void SetProgress(float currentCount, float maxCount)
            {
                current = currentCount;
                max = maxCount;

                // The text is the level-up message once current reaches max, otherwise an N of M
                // value; the fill is current divided by max, so 30 of 120 gives 0.25.
                Value.SetText(current >= max ? TextService.Levelup.ProfLevelup : TextService.Formatters.NPerM(current, max));
			
                SetNormalizedProgress(current / max);
            }
        }
    }
    #endregion
}
