/*
 * Turns app message URIs into player deposits or withdrawals. Messages that arrive before a player
 * is active are queued and replayed on the next non-null player switch. ProcessMessage parses the
 * URI, keeps only the APP_SCHEMA scheme and routes host, path and query through a TreeRouter. The
 * router sends CLIENT_CALL routes to ClientAppMessageController, which maps data token keys to
 * give handlers. Those handlers act on the active player.
 */
using System;
using System.Collections.Generic;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game.Controllers {
  /// <summary>
  /// Чтобы метод был вызван необходимо передать url вида:
  /// moana://host/router/action?param1=value1&amp;param2=value2
  /// Пример: moana://client/ad?random=6576433
  /// </summary>
  public class AppMessageController : PlayerAwareService, IEventInjection {
    private const string APP_SCHEMA = "moana";
    private const string CLIENT_CALL = "client";
    /// <summary>
    /// Built once in the constructor. It registers "*" to the empty FallbackAction and CLIENT_CALL
    /// to a ClientAppMessageController.
    /// </summary>
    protected readonly TreeRouter route;
    /// <summary>
    /// Holds messages received while no player is active. OnPlayerSwitch drains it.
    /// </summary>
    protected readonly DynamicArray<string> queue;

    public AppMessageController() {
      this.queue = new DynamicArray<string>();

      var route = new TreeRouterBuilder();

      route.Route(
        new RouteSubscriber(FallbackAction),
        "*"
      );

      route.Route(
        new RouteSubscriber(new ClientAppMessageController()),
        AppMessageController.CLIENT_CALL
      );

      this.route = route.Build();
    }

    public override void InjectEvents(IEventDispatcher dispatcher) {
      base.InjectEvents(dispatcher);

      dispatcher.Tie<string>(AppMessageEvent.APP_MESSAGE, OnAppMessageReceive);
    }

    protected override void OnPlayerSwitch(Player value) {
      base.OnPlayerSwitch(value);
      if(value == null) { return; }

      // Queued messages are replayed in arrival order. Each slot is nulled before it is processed,
      // and the whole queue is cleared afterwards.
      for(int i = 0; i < queue.size; i++) {
        var message = queue.array[i];
        if(string.IsNullOrEmpty(message)) { continue; }
        queue.array[i] = null;

        ProcessMessage(message);
      }

      queue.Clear();
    }

    void FallbackAction(IRouteContext routeContext) {
    }

    void OnAppMessageReceive(string message) {
      // Without an active player the message waits in the queue, because the client handlers
      // deposit into GameService.ActivePlayer.
      var player = GameService.ActivePlayer;
      if(player != null) {
        ProcessMessage(message);
        return;
      }

      queue.Add(message);
    }

    /// <summary>
    /// Returns -2 when the URI fails to parse (the exception is logged), -1 for any other scheme
    /// and 0 once the message is routed. The callers shown ignore the result.
    /// </summary>
    private int ProcessMessage(string message) {
      Uri uri;
      try {
        uri = new Uri(message);
      } catch(Exception e) {
        Debug.LogException(e);
        return -2;
      }

      if(uri.Scheme != AppMessageController.APP_SCHEMA) {
        return -1;
      }

      // Example: host "client", path "/x" and query "?give_hc=5" route as "client/x?give_hc=5".
      var path = uri.Host + uri.AbsolutePath + uri.Query;
      route.Route(path);

      return 0;
    }
  }

  internal class ClientAppMessageController : IRouter {
    public const string GIVE_HC = "give_hc";
    public const string GIVE_SC = "give_sc";
    public const string GIVE_ITEM = "give_item";

    protected Dictionary<string, Action<PackValue>> messages;

    public ClientAppMessageController() {
      messages = new Dictionary<string, Action<PackValue>>() {
        {ClientAppMessageController.GIVE_HC, GiveCoinsMessage },
        {ClientAppMessageController.GIVE_SC, GiveMoneyMessage},
        {ClientAppMessageController.GIVE_ITEM, GiveItemMessage}
      };
    }

    public void Route(IRouteContext context) {
      using(var dataTokens = RouteValuesList.Get()) {
        context.Data.DataTokens.CopyTo(dataTokens,
          RouteValuesCopyPolicy.Overwrite);

        // Each data token whose key is give_hc, give_sc or give_item runs its handler with that
        // token's value. Other keys are ignored. Several matching keys run several handlers in
        // token order.
        for(int i = 0; i < dataTokens.Count; i++) {
          string key = (string)dataTokens.keys[i];
          PackValue value = dataTokens[(RouteKey)key];

          Action<PackValue> messageAction;
          if(messages.TryGetValue(key, out messageAction)) {
            messageAction.Invoke(value);
          }
        }
      }
    }

    void GiveItemMessage(PackValue value) {
      TextPiece text = (TextPiece)value.AsText();
      var buffer = DynamicArray<TextPiece>.Lazy.Get();
      // Example: "12:3" splits into two pieces and deposits 3 of item 12. Any other piece count,
      // or a non-integer piece, deposits nothing. The pooled buffer is returned in every case.
      var split = text.Split(":", buffer);

      if(split == 2) {
        int itemID;
        if(buffer[0].AsInt32(out itemID)) {
          int count;
          if(buffer[1].AsInt32(out count)) {
            Deposit(GameEntity.Item(itemID), count);
          }
        }
      }

      DynamicArray<TextPiece>.Lazy.Return(ref buffer);
    }

    void GiveMoneyMessage(PackValue value) {
      Deposit(GameEntity.Money, value);
    }

    void GiveCoinsMessage(PackValue value) {
      Deposit(GameEntity.Coins, value);
    }

    void Deposit(GameEntity gameEntity, PackValue value) {
      int count;
      // A value that does not read as an Int32 is ignored.
      if(value.AsInt32(out count)) {
        Deposit(gameEntity, count);
        return;
      }
    }

    static void Deposit(GameEntity gameEntity, int count) {
      // A negative count withdraws its absolute value, so -5 withdraws 5. Zero or a positive count
      // is deposited with Reward genesis.
      if(count < 0) {
        GameService.ActivePlayer.Withdraw(new GameEntityCount(gameEntity, -count));
        return;
      }

      GameService.ActivePlayer.Deposit(
        new GameEntityCount(gameEntity, count),
        GameTransferGenesis.Reward
      );
    }
  }
}
