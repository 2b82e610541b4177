/*
 * Renders one trader offer as one of three child state views: a buy/sell panel, a cooldown panel
 * with a speed-up button, or a locked panel. On initialize the links are bound and each
 * IslandTradeItemState is mapped to its view. SetData then asks GetItemState which state applies
 * and passes the trade to the view mapped for it. Button clicks inside the states call public
 * Action fields with the current trade, so the owner must assign those actions before the player
 * can click or the call throws. ReleaseResources clears the sprites that the states set.
 */
namespace Brineria.Game.UI.uGUI.Windows.IslandTrader.Elements;

using System;
using Game.Trades;
using Game.UI.Symbols;
using Game.UI.uGUI.UIComponents;
using Brineria.UI;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.ResourceSystem;
using BRARIMEX.Utility;
using UnityEngine;


public class IslandTradeItemView : ItemRenderer<PlayerTraderTrade>
{
    public readonly Links _ = new Links();

    private DataViewCollection<PlayerTraderTrade> states = new DataViewCollection<PlayerTraderTrade>();

    public IslandTradeItemView()
    {
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        
        UILinks.InitLinks(_, gameObject);

        // The mapped views are read through the link properties bound just above.
        states.MapState(IslandTradeItemState.OnSale, _.BuySellState);
        states.MapState(IslandTradeItemState.Colldown, _.CooldownState);
        states.MapState(IslandTradeItemState.Locked, _.LockedState);
    }
    
    public override void SetData(PlayerTraderTrade data)
    {
        base.SetData(data);
        // The state is recomputed on every SetData from the trade and the active player's level,
        // so a trade that unlocks or leaves cooldown changes view when its data is set again.
        states.SetState(data.GetItemState(), data);
    }

    public override void ReleaseResources()
    {
        base.ReleaseResources();

        // Only the buy/sell and locked panels set sprites, so only they are cleared here; the
        // cooldown panel sets only text.
        _.BuySellState._.ItemWidget.ReleaseResources();

        _.BuySellState._.ReputationWidget.Icon.ClearSprite();
        _.BuySellState._.SellButton.Icon.ClearSprite();
        _.BuySellState._.BuyButton.Icon.ClearSprite();
        
        _.LockedState._.ItemWidget.Icon.ClearSprite();
        _.LockedState._.ReputationWidget.Icon.ClearSprite();
    }

    /// <summary>
    /// The buy/sell view is looked up under the child name "default-state" and the cooldown view
    /// under "speedup-state", so the scene objects must carry these names.
    /// </summary>
    public class Links : UILinksStore
    {
        public BuySellState BuySellState => RequireView<BuySellState>("default-state");
        public CooldownState CooldownState => RequireView<CooldownState>("speedup-state");
        public LockedState LockedState => RequireView<LockedState>("locked-state");
    }

    /// <summary>
    /// Panel for a trade on sale: it shows the price on the buy or sell button, the reward item,
    /// the reputation gain and a normal or rare background.
    /// </summary>
    public class BuySellState : State<PlayerTraderTrade>, IStaticRenderer
    {
        public Action<PlayerTraderTrade> onBuyClick;
        public Action<PlayerTraderTrade> onSellClick;
        public Action<PlayerTraderTrade> onSkipClick;

        public readonly BuySellLinks _ = new BuySellLinks();

        protected DataViewCollection<GameEntityCount> buttonStates = new DataViewCollection<GameEntityCount>();
        
        public BuySellState()
        {
        }
        
        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);

            // Each lambda reads Data at click time, so the trade last given to this state is
            // reported; the matching Action must be assigned before a click or invoking it throws.
            _.SellButton.SubscribeClick(() => onSellClick(Data));
            _.BuyButton.SubscribeClick(() => onBuyClick(Data));
            _.RejectButton.SubscribeClick(() => onSkipClick(Data));
            
            // The trade type picks which button receives the price: Buy maps to BuyButton and Sell
            // maps to SellButton.
            buttonStates.MapState(ItemTradeType.Buy, _.BuyButton);
            buttonStates.MapState(ItemTradeType.Sell, _.SellButton);
        }

        public void RenderStatic()
        {
            _.SellButton.Label.SetText(TextService.IslandTraderUI.SellButton);
            _.BuyButton.Label.SetText(TextService.IslandTraderUI.BuyButton);
        }

        public override void UpdateState()
        {
            // GetPrice supplies only the first price entry.
            buttonStates.SetState(Data.tradeType, Data.GetPrice());
            var reward = Data.GetReward();
            
            // The owned count is shown only for Sell trades whose reward is not Coins or Money;
            // for example, a Sell trade rewarding Coins gets false, and any Buy trade gets false.
            _.ItemWidget.showHaveCount = Data.tradeType == ItemTradeType.Sell;
            var reputation = reward.entity == GameEntity.Coins || reward.entity == GameEntity.Money;
            _.ItemWidget.showHaveCount &= !reputation;
            _.ItemWidget.SetData(reward);
            
            _.ReputationWidget.Value.SetText(TextService.Formatters.PlusNumber(Data.GetTraderReputationReward()));
            
            // Chest rewards count as rare (see IsRare) and get the alternative background; exactly
            // one of Back and RareBack is active.
            var isRare = Data.IsRare();
            
            UnityTools.Activate(_.Back, !isRare);
            UnityTools.Activate(_.RareBack, isRare);

        }

        public class BuySellLinks : UILinksStore
        {
            public AnimatedButton RejectButton => RequireLinks<AnimatedButton>("reject-button");
            public StateButton SellButton => RequireLinks<StateButton>("sell-button");
            public StateButton BuyButton => RequireLinks<StateButton>("buy-button");
            public GameEntityCountItemView ItemWidget => RequireView<GameEntityCountItemView>("item-widget");
            public ButtonLinks ReputationWidget => RequireLinks<ButtonLinks>("reputation-widget");

            public GameObject Back => this["back"];
            public GameObject RareBack => this["rare-back"];
        }

        /// <summary>
        /// Button that displays a GameEntityCount, using the entity's icon when the entity is an
        /// IHaveIcon and the count as text.
        /// </summary>
        public class StateButton : AnimatedButton, IView<GameEntityCount>
        {
            public GameEntityCount Data { get; set; }

            public void UpdateState()
            {
                Icon.NextOverrideSprite(Data.entity.AsObject() as IHaveIcon);
                Value.SetText(Data.count.ToString());
            }
        }
    }
    
    /// <summary>
    /// Panel for a trade on cooldown; UpdateState is empty because the time and speed-up price are
    /// refreshed every frame in LateUpdate.
    /// </summary>
    public class CooldownState : State<PlayerTraderTrade>, IStaticRenderer
    {
        public Action<PlayerTraderTrade> onSpeedupClick;

        public readonly CooldownLinks _ = new CooldownLinks();
        
        public CooldownState()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);

            _.SpeedupButton.SubscribeClick(() => onSpeedupClick(Data));
        }

        public void RenderStatic()
        {
            _.SpeedupButton.Label.SetText(TextService.IslandTraderUI.SpeedupButton);
            _.TimeRequiredLabel.SetText(TextService.IslandTraderUI.WaitTime);
        }

        public override void UpdateState()
        {
            
        }

        /// <summary>
        /// Runs each frame only while active and enabled, and skips frames with no trade or no
        /// timer; the remaining time and the coin cost to force completion are re-read every frame.
        /// </summary>
        protected void LateUpdate()
        {
            if (isActiveAndEnabled)
            {
                if(Data != null && Data.CooldownTimer != null)
                {
                    var timeLeft = Data.CooldownTimer.TimeLeft;
                    _.TimeText.SetText(TextService.Formatters.GetTimeLeft(timeLeft, true));
                    var price = Data.CooldownTimer.GetCoinsPriceToForce();
                    
                    _.SpeedupButton.Value.SetText(price.ToString());
                }
            }
        }

        public class CooldownLinks : UILinksStore
        {
            public IUIText TimeRequiredLabel => RequireCacheByObject<IUIText>("time-required-label", UIFactory.GetTextFunc);
            public IUIText TimeText => RequireCacheByObject<IUIText>("time-text", UIFactory.GetTextFunc);
            public AnimatedButton SpeedupButton => RequireLinks<AnimatedButton>("speedup-button");
        }
    }

    /// <summary>
    /// Panel for a trade whose reward item needs a higher player level: it shows the reputation
    /// gain, the reward icon and a description built from the level returned by GetLevelLock.
    /// </summary>
    public class LockedState : State<PlayerTraderTrade>
    {
        public readonly LockedStateLinks _ = new LockedStateLinks();
        
        public LockedState()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);
        }

        public override void UpdateState()
        {
            _.ReputationWidget.Value.SetText(TextService.Formatters.PlusNumber(Data.GetTraderReputationReward()));
           
            var reward = Data.GetReward();
            // Only the reward icon is set here, through plain ButtonLinks, not the full item view
            // that the buy/sell panel uses.
            _.ItemWidget.Icon.NextOverrideSprite((reward.entity.AsObject() as IHaveIcon));
            
            _.LockDescriptionText.SetText(TextService.IslandTraderUI.LevelLockDescription(Data.GetLevelLock()));
        }

        public class LockedStateLinks : UILinksStore
        {
            public ButtonLinks ReputationWidget => RequireLinks<ButtonLinks>("reputation-widget");
            public ButtonLinks ItemWidget => RequireLinks<ButtonLinks>("item-widget");
            public IUIText LockDescriptionText => RequireCacheByObject<IUIText>("lock-description-text", UIFactory.GetTextFunc);
        }
    }
}
