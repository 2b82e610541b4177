/*
 * Builds the route-token context for the game and fills default tokens from the current player.
 * Inject receives the game and AB services. AfterPropertiesSet then registers the standard
 * tokenizers and the dynamic tutorial value, both of which rely on those services. The tutorial
 * value is read through a delegate, so it uses whatever player exists when the value is requested.
 */
using System;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using Brineria.Game.Routing.CameraEvent;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows.Dialogs;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game.Routing {
    public class GameTokenizer : TokenizationContext, IInjectable, IInitializingService {
        protected GameService game;
        protected ABService abService;
        /// <summary>
        /// The same instance is exposed as the base context's DynamicTokens, so values set here
        /// become dynamic tokens.
        /// </summary>
        protected readonly DynamicRouteValues dynamics;

        public GameTokenizer() {
            this.DynamicTokens = this.dynamics = new DynamicRouteValues();
        }

        public void Inject(IContext context) {
            context.AutoWire<GameService>(ref game);
            context.AutoWire<ABService>(ref abService);
        }

        /// <summary>
        /// Registration happens here, after the services have been wired, rather than in the
        /// constructor.
        /// </summary>
        public void AfterPropertiesSet(IContext context) {
            InjectDefaultTokenizers(this);
            this.InitializeDynamics();
        }

        /// <summary>
        /// Base defaults are written first, and the player tokens are written after them. When
        /// there is no player, these three tokens are not set by this method at all.
        /// </summary>
        protected override void TokenizeDefaults(IRouteValues tokens) {
            base.TokenizeDefaults(tokens);

            Player player = game.Player;
            if (player != null) {
                this.TokenizePlayer(player, tokens);
            }
        }

        protected void TokenizePlayer(
          Player player,
          IRouteValues tokens
        ) {
            tokens[GameTokens.PLAYER_ID] = (PackValue)player.OfflineID;
            tokens[GameTokens.PLAYER_LEVEL] = (PackValue)player.Level;
            // The user group from the AB service is stored together with the player's values, so
            // this method needs abService to be injected as well.
            tokens[GameTokens.USER_GROUP] = (PackValue)abService.GetUserGroup();
        }

        /// <summary>
        /// Virtual, so subclasses can register further dynamic values. The tutorial value is
        /// registered under the route key "tutorial".
        /// </summary>
        protected virtual void InitializeDynamics() {
            this.dynamics.Set((RouteKey)"tutorial", new Func<PackValue>(this.IsTutorial), true);
        }

        /// <summary>
        /// Returns false when there is no player or no tutorial object. Otherwise it returns
        /// whether the tutorial is the primary one.
        /// </summary>
        private PackValue IsTutorial() {
            Player player = game.Player;
            if (player == null) {
                return (PackValue)false;
            }
            PlayerTutorial tutorial = player.Tutorial;
            if (tutorial == null) {
                return (PackValue)false;
            }
            return (PackValue)tutorial.IsPrimaryTutorial();
        }

        /// <summary>
        /// Static, so any TokenizationContext can receive this same set of tokenizers, not only a
        /// GameTokenizer. The types are added by the type parameter alone, and the context creates
        /// or resolves them.
        /// </summary>
        public static void InjectDefaultTokenizers(TokenizationContext context) {
            context.Add<BuildingTokenizer>();
            context.Add<QuestDataTokenizer>();
            context.Add<TaskDataTokenizer>();
            context.Add<DialogTokenizer>();
            context.Add<WorldTradeTokenizer>();
            context.Add<TerritoryUnlockTokenizer>();
            context.Add<TerritoryTokenizer>();
            context.Add<OfferTokenizer>();
            context.Add<DiscountTokenizer>();
            context.Add<PaymentTokenizer>();

            context.Add<StoreProductTokenizer>();
            context.Add<CollectionTokenizer>();

            context.Add<DlcPackInfoTokenizer>();
            context.Add<DlcPackFileTokenizder>();
            context.Add<DlcPatchInfoTokenizer>();

            context.Add<StorageStatsTokenizer>();
            context.Add<StatsTokenizer>();
            context.Add<SpeechViewTokenizer>();

            context.Add<PlayerBuildingTokenizer>();
            context.Add<PlayerContractTokenizer>();
            context.Add<PlayerQuestEventTokenizer>();
            context.Add<PlayerChestTokenizer>();
            context.Add<PlayerTokenizer>();
            context.Add<PlayerProfTokenizer>();
            context.Add<PlayerTradeTokenizer>();
            context.Add<PlayerChallengeTokenizer>();
            context.Add<PlayerChallengeEventTokenizer>();
            context.Add<PlayerTradePresenceTokenizer>();
            context.Add<PlayerOfferTokenizer>();
            context.Add<PlayerStorageTokenizer>();
            context.Add<PlayerContractQueueTokenizer>();
            context.Add<PlayerCollectionTokenizer>();
            context.Add<PlayerDiscountTokenizer>();

            context.Add<GameEntityTransferTokenizer>();
            context.Add<GameEntityCountTokenizer>();
            context.Add<GameEntityTokenizer>();

            context.Add<TimeOfDayEventTokenizer>();
            context.Add<CameraEventTokenizer>();
            context.Add<PaymentEventTokenizer>();
            context.Add<SessionEventTokenizer>();
            context.Add<ContractSlotEventTokenizer>();
            context.Add<TransferEventTokenizer>();
            context.Add<ViewAnimationEventTokenizer>();
            context.Add<SurfaceEventTokenizer>();
            context.Add<CinematicEventTokenizer>();

            context.Add<DateOfBirthFormTokenizer>();

            context.Add<FlatPackObjectTokenizer>();

            // Stores and tuples are registered with a prebuilt Default instance, keyed by the
            // exact generic type, instead of by the tokenizer type.
            context.Add<IStore<DialogEntity>>(StateTokenizer<DialogEntity>.Default);
            context.Add<IStore<PlayerBuilding>>(StateTokenizer<PlayerBuilding>.Default);
            context.Add<IStore<SpeechView>>(StateTokenizer<SpeechView>.Default);
            // These two tuple entries cover a player trade paired with either a whole transfer or
            // a single entity count.
            context.Add<BRARIMEX.Tuple<Brineria.Game.Trades.PlayerTrade, GameEntityTransfer>>(
                TupleTokenizer<Brineria.Game.Trades.PlayerTrade, GameEntityTransfer>
                .Default
            );
            context.Add<BRARIMEX.Tuple<Brineria.Game.Trades.PlayerTrade, GameEntityCount>>(
                TupleTokenizer<Brineria.Game.Trades.PlayerTrade, GameEntityCount>
                .Default
            );

            // The non-generic StateTokenizer and ViewTokenizer are added after the typed store and
            // tuple entries.
            context.Add<StateTokenizer>();
            context.Add<ViewTokenizer>();
        }
    }

}
