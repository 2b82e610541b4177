/*
 * Forwards game events to the injected AnalyticsService. Generic analytic events are forwarded as
 * they are. Player updates are tokenized through the tokenizers registered in AfterPropertiesSet.
 * IAP payments are reported with their merged rewards. Non-payment currency grants are reported as
 * currency given. Successful transfers are reported as purchases priced in a single currency.
 * Ending a session flushes the analytics queue.
 */
using Brineria.Analytics;
using Brineria.Game.Analytics;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game.Controllers {
  public class AnalyticsController : IInjectable, IEventInjection, IInitializingService, IService {
    /// <summary>
    /// IsCurrency counts an entity as currency only when its type is CURRENCY_TYPE and its ID is
    /// COINS_ID (HC token) or MONEY_ID (SC token).
    /// </summary>
    const int CURRENCY_TYPE = 255;
    const int COINS_ID = 1002;
    const int MONEY_ID = 1001;

    protected AnalyticsService analytics;
    protected TokenizationContext tokenization;
    /// <summary>
    /// One buffer is reused for every payment. FillRewards clears it before each fill.
    /// </summary>
    protected readonly DynamicArray<GameEntityCount> rewardsBuffer;

    public AnalyticsController() {
      rewardsBuffer = new DynamicArray<GameEntityCount>();
    }

    public void Inject(IContext context) {
      context.AutoWire(ref tokenization);
      context.AutoWire(ref analytics);
    }

    public void InjectEvents(IEventDispatcher dispatcher) {
      dispatcher.Tie<AnalyticEvent>(Event);
      dispatcher.Tie<Player>(AnalyticsEvents.PLAYER_STATUS_UPDATE_INVOKE, InvokeUserUpdate);
      dispatcher.Tie<PaymentEvent>(PaymentEvent.PAYMENT_SUCCESS, OnPaymentSuccess);
      dispatcher.Tie<GameTransferLink>(GameTransferLink.SUCCESS, OnGameTransfer);
      dispatcher.Tie<TransferEvent>(TransferEvent.SUCCESS, OnTransferSuccess);
      dispatcher.Tie(SessionEvent.END, OnCompleteSession);
    }

    public void AfterPropertiesSet(IContext context) {
      // These tokenizers are what Tokenize runs on a player in User, so the user properties sent
      // depend on them.
      tokenization.Add<Routing.PlayerStateTokenizer>();
      tokenization.Add<Routing.PlayerStorageTokenizer>();
    }

    public void Event(AnalyticEvent e) {
      if(analytics == null) { return; }
      analytics.Event(e);
    }

    public void User(Player player) {
      if(analytics == null) { return; }

      using(var tokens = RouteValuesFactory.Get()) {
        tokenization.Tokenize(player, tokens);
        analytics.User(tokens);
      }
    }
    #region ReactOnEvents
    void OnPaymentSuccess(PaymentEvent e) {
      if(analytics == null) { return; }

      // Only in-app purchases are reported here. Other payments are dropped.
      if(!e.IsIAP) { return; }

      this.FillRewards(e.payment);

      var purchase = new AnalyticsPurchase {
        product = e.product,
        transaction = e.transaction,
        rewards = rewardsBuffer
      };

      analytics.Payment(purchase);
    }

    void OnGameTransfer(GameTransferLink transferLink) {
      // Only currency
      string currency;
      var transfer = transferLink.transfer;
      GameEntity entity = transfer.entity;

      if(!IsCurrency(entity, out currency)) { return; }
      // Payment-genesis grants are skipped, as are zero or negative quantities. Only currency that
      // is positively given outside a payment is reported.
      if(transfer.genesis == GameTransferGenesis.Payment) { return; }
      if(transfer.quanity <= 0) { return; }
      if(analytics != null) {
        analytics.CurrencyGiven(currency, transfer.quanity);
      }
    }

    void OnTransferSuccess(TransferEvent e) {
      ICommerceAgent transfer = e.transfer;
      if(transfer == null) { return; }

      // Simple case
      GameEntity gameEntity;
      // The order matters. A transfer that maps to a single GameEntity is reported first. A
      // PlayerTrade is checked next. Anything else falls to the per-reward path.
      if(GameEntity.TryCreate(transfer, out gameEntity)) {
        ProcessEntityTransfer(e, gameEntity);
        return;
      }

      // Trading case
      if(transfer is Game.Trades.PlayerTrade) {
        ProcessPlayerTrade(e, transfer as Game.Trades.PlayerTrade);
        return;
      }

      // General rewards
      ProcessAnonymousTransfer(e);
    }

    void OnCompleteSession() {
      if(analytics != null) {
        analytics.FlushQueue();
      }
    }

    void InvokeUserUpdate(Player user) {
      if(user == null) {
        // A null player falls back to the active player. If there is none, no update is sent.
        user = GameService.ActivePlayer;
      };

      if(user == null) { return; }
      User(user);
    }

    void ProcessEntityTransfer(TransferEvent e, GameEntity entity) {
      AnalyticsItem price;

      if(!ResolvePrice(e.transfer, out price)) { return; }

      // A single-entity transfer is reported as one unit, priced by the resolved currency.
      SubmitPurchase(price, entity, 1);

    }

    void ProcessAnonymousTransfer(TransferEvent e) {
      AnalyticsItem price;
      if(ResolvePrice(e.transfer, out price)) {
        ProcessEachPurchaseSeparately(e, price);
      }
    }

    void ProcessPlayerTrade(TransferEvent e, Game.Trades.PlayerTrade trade) {
      AnalyticsItem price;

      // Cancelled trades
      if(!ResolvePrice(trade, out price)) { return; }

      using(var rewards = DynamicArray<GameEntityTransfer>.Get()) {
        // Get rewards
        e.transfer.GetReward(rewards);

        // Only the first reward entry of the trade is reported.
        var transfer = rewards.array[0];
        GameEntityCount count = transfer.item;

        SubmitPurchase(price, count.entity, count.count);
      }
    }

    void ProcessEachPurchaseSeparately(TransferEvent e, AnalyticsItem price) {
      int totalCoins = 0;
      // isHC is true when the price currency is the SC token. Each reward's coin value is then
      // converted further with ExchangeCoinsToMoney.
      bool isHC = price.name == (string)Routing.GameTokens.SC;

      using(var transferBuffer = DynamicArray<GameEntityTransfer>.Get()) {
        // Get all transfers
        e.transfer.GetReward(transferBuffer);

        for(int i = 0; i < transferBuffer.size; i++) {
          var transfer = transferBuffer.array[i];
          GameEntityCount count = transfer.item;

          int coins = GameBalance.Mono.ExchangeResourceToCoins(count);

          if(isHC) {
            coins = GameBalance.Mono.ExchangeCoinsToMoney(coins);
          }

          totalCoins += coins;

          // Each reward is submitted as its own purchase, priced by its converted value rather
          // than the whole transfer price. A reward that converts to 10 coins gets the price
          // (price.name, 10), or the money equivalent of 10 coins when isHC is true.
          SubmitPurchase(new AnalyticsItem(price.name, coins), count.entity, count.count);
        }
      }
    }

    bool ResolvePrice(ICommerceAgent transfer, out AnalyticsItem price) {
      using(var transfers = DynamicArray<GameEntityCount>.Get()) {
        // All used resources
        transfer.GetPrice(transfers);

        // Support only 1 currency per price
        if(transfers.size == 1) {
          string currency;
          GameEntityCount count = transfers.array[0];

          if(IsCurrency(count.entity, out currency)) {
            price = new AnalyticsItem(currency, count.count);
            return true;
          }
        }
      }

      // Unsupported cases

      price = new AnalyticsItem();
      return false;
    }

    void SubmitPurchase(AnalyticsItem price, GameEntity entity, int quantity) {
      string typeName;
      // Entities without a type name are not reported. Otherwise the item is named type, then a
      // dot, then name, so type T and name N become "T.N".
      if(!entity.GetTypeName(out typeName)) { return; }
      analytics.Purchase(new AnalyticsItem(typeName + "." + entity.GetName(), quantity), price);
    }

    bool IsCurrency(GameEntity entity, out string name) {
      if(entity.type == CURRENCY_TYPE) {
        switch(entity.ID) {
          case COINS_ID:
            name = (string)Routing.GameTokens.HC;
            return true;

          case MONEY_ID:
            name = (string)Routing.GameTokens.SC;
            return true;
        }
      }

      name = null;
      return false;
    }

    void FillRewards(PaymentBountyEntity payment) {
      rewardsBuffer.Clear();
      // A null payment leaves the buffer empty, so the purchase reports no rewards.
      if(payment == null) { return; }

      if(payment.rewards != null) {
        for(int i = 0; i < payment.rewards.size; i++) {
          rewardsBuffer.Add(payment.rewards.array[i].item);
        }
      }

      if(payment.bonus != null) {
        for(int i = 0; i < payment.bonus.size; i++) {
          rewardsBuffer.Add(payment.bonus.array[i].item);
        }
      }

      // Regular rewards and bonus entries are both added before the list is passed to Minify.
      GameEntityTools.Minify(rewardsBuffer, true);
    }
  }
  #endregion
}
