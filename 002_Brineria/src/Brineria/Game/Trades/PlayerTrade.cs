/*
 * Holds one player's instance of a trade job. It keeps the job entity, an owner whose runtime type
 * says where the trade comes from (quest, prof, player, trader, challenge or world info),
 * completion and skip state, and a lazily built reward list. Availability checks run every
 * player-side reward entity and every price entity through CollectionItemTools. Skip state is kept
 * as a contract ID that is resolved against the player's commerce on each read. The static event
 * templates share one route scope keyed by trade type.
 */
using System.Text;
using System;
using System.Collections.Generic;

using UnityEngine;

using BRARIMEX.Collections;
using BRARIMEX.Serialization;

using Brineria.Game.Routing;
using Brineria.MVCS;

namespace Brineria.Game.Trades
{
	using Jobs;

	/// <summary>
	/// Player trade data object.
	/// </summary>
	public class PlayerTrade : IHavePlayer, ICommerceAgent, IAvailableCommerceAgent
	{
		/// <summary>
		/// Its runtime type is the only record of the trade's source; the On and Is properties and
		/// the Get Data methods all test it.
		/// </summary>
		public object owner;
		public JobEntity entity;

		/// <summary>
		/// Cached by Reward; while null, the next read of Reward rebuilds it from the job.
		/// </summary>
		protected DynamicArray<GameEntityTransfer> reward;

		public PlayerTradeType type;

		/// <summary>
		/// Local trade time flag.
		/// </summary>
		public bool IsNew { get; set; }

		/// <summary>
		/// Timespan.
		/// </summary>
		public int time;

		/// <summary>
		/// Difficulty level.
		/// </summary>
		public int difficulty;

		/// <summary>
		/// Auto donec difficulty.
		/// </summary>
		public float timeDifficulty;

		public int ID
		{
			get { return entity.ID; }
		}

		public PlayerTrade ()
		{

		}

		public bool OnQuest
		{
			get { return owner is IQuestEntity; }
		}

		public bool OnCreature
		{
			get { return owner is PlayerProf; }
		}

		public bool OnPlayer
		{
			get { return owner is Player; }
		}

		public bool OnTrader
		{
			get { return owner is PlayerTraderTrade; }
		}

		public bool OnChallenge
		{
			get { return owner is PlayerChallenge; }
		}

		public IQuestEntity GetQuestData ()
		{
			return owner as IQuestEntity;
		}

		public PlayerTraderTrade GetTraderData ()
		{
			return owner as PlayerTraderTrade;
		}

		public PlayerChallenge GetChallengeData ()
		{
			return owner as PlayerChallenge;
		}

		public bool IsWorldTrade
		{
			get { return owner is PlayerInfo; }
		}

		public bool IsVillageTrade
		{
			// Quest-owned and player-owned trades count as village trades.
			get { return OnQuest || OnPlayer; }
		}

		/// <summary>
		/// Determines whether this trade belongs to trader from different world.
		/// </summary>
		public bool IsForeignTrader ()
		{
			// Compares the trader's city with the city registered under GameLevels.Default and
			// returns true when they are the same instance.
			if(!OnTrader)
				return false;

			CityMapEntity mainLevel = GameData.Cities.GetByKey2(GameLevels.Default);
			CityMapEntity livesOnLevel = GetTraderData().Presence.Entity.CityMapEntity;

			return (mainLevel == livesOnLevel);
		}

		/// <summary>
		/// Determines whether this trade is skippable.
		/// </summary>
		public bool IsSkippable
		{
			get
			{
				// traders trade are never free, but it is skippable
				if(OnTrader)
				{
					var traderTrade = GetTraderData();
					// A trader trade whose trader does not live here falls through to false,
					// because a trader owner is not a village trade.
					if(traderTrade.Presence.LivesHere)
						return true;
				}

				// quest trades, assume skippable
				if(IsVillageTrade)
				{
					// some quests require to complete a trade
					if(OnQuest)
					{
						// Quest trades are skippable only for a StaticQuestEntity carrying
						// SKIPPABLE_TRADE; player-owned trades are always skippable.
						StaticQuestEntity questEntity = GetQuestData() as StaticQuestEntity;
						if(questEntity != null && questEntity.HasTag(GameTags.SKIPPABLE_TRADE))
							return true;

						return false;
					}

					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Moana.Game.Trades.PlayerTrade"/> is skipped.
		/// </summary>
		public bool IsSkipped
		{
			// A nonzero ID whose contract no longer exists reads as not skipped, since SkipTimer
			// then returns null.
			get { return SkipTimer != null; }
		}

		/// <summary>
		/// Complete flag.
		/// </summary>
		public bool IsComplete { get; set; }

		public bool IsAvailable ()
		{
			IGameConditionEntity unsatisfied;
			return IsAvailable(out unsatisfied);
		}

		public bool Available
		{
			// Looks only at skip and completion state and runs none of the entity checks done by
			// IsAvailable.
			get { return !IsSkipped && !IsComplete; }
		}


		/// <summary>
		/// Stops at the first player-side reward entity or price entity the player may not have and
		/// reports the condition CollectionItemTools gave for it; on success the condition is null.
		/// </summary>
		public bool IsAvailable(out IGameConditionEntity unsatisfied)
		{
			Player player = Player;

			CollectionItemTools CollectionItemTools = CollectionItemTools.Mono;

			// find requirements for rewards
			for(int i=0; i<Reward.size; i++)
			{
				GameEntityTransfer transfer = Reward.array[i];
				// Only transfers to the player are checked; outcomes for other actors are skipped.
				if(!transfer.IsPlayerActor)
					continue;

				if(!CollectionItemTools.IsAllowedGameEntity( transfer.item.entity, player, out unsatisfied))
				{
					return false;
				}
			}

			for(int i=0; i<Price.Count; i++)
			{
				GameEntityCount price = Price[i];

				if(!CollectionItemTools.IsAllowedGameEntity( price.entity, player, out unsatisfied))
				{
					return false;
				}
			}

			unsatisfied = null;

			return true;
		}

		/// <summary>
		/// Runs the same checks as the overload above but reports the failing entity itself, or
		/// GameEntity.Void when every check passes.
		/// </summary>
		public bool IsAvailable(out GameEntity unsatisfied)
		{
			Player player = Player;

			CollectionItemTools CollectionItemTools = CollectionItemTools.Mono;

			// find requirements for rewards
			for(int i=0; i<Reward.size; i++)
			{
				GameEntityTransfer transfer = Reward.array[i];
				if(!transfer.IsPlayerActor)
					continue;

				if(!CollectionItemTools.IsAllowedGameEntity( transfer.item.entity, player))
				{
					unsatisfied = transfer.item.entity;
					return false;
				}
			}

			for(int i=0; i<Price.Count; i++)
			{
				GameEntityCount required = Price[i];

				if(!CollectionItemTools.IsAllowedGameEntity( required.entity, player))
				{
					unsatisfied = required.entity;
					return false;
				}
			}

			unsatisfied = GameEntity.Void;

			return true;
		}

		public List<GameEntityCount> Price
		{
			get { return entity.price; }
		}

		public QuestAssist Assist { get; set; }

		public PlayerProf GetProf ()
		{
			// An owning prof wins. Otherwise the prof comes from the player's staff for the
			// assist's item, and null results when there is no player, no assist or the assist is
			// not an item.
			PlayerProf assigned = owner as PlayerProf;
			if(assigned != null)
				return assigned;

			Player player = Player;
			if(player == null)
				return null;

			QuestAssist assist = Assist;
			if(assist != null)
			{
				ItemEntity itemEntity;
				if(assist.Entity.AsItem(out itemEntity))
					return player.Staff.GetProf( itemEntity );
			}

			return null;
		}

		public DynamicArray<GameEntityTransfer> Reward
		{
			get
			{
				// Built once from the job's outcome and cached; SetRawReward replaces the cache,
				// and passing null makes the next read rebuild it.
				if(reward != null)
					return reward;

				reward = new DynamicArray<GameEntityTransfer>();
				entity.GetOutcome( reward );
				return reward;
			}
		}

		public DynamicArray<GameEntityTransfer> GetRawReward ()
		{
			// Returns the cache without building it, so the result may be null.
			return reward;
		}

		public void SetRawReward ( DynamicArray<GameEntityTransfer> buffer )
		{
			reward = buffer;
		}

		public override string ToString ()
		{
			StringBuilder builder = StringBuilderPool.Lazy.Get();

			builder.Append("Player$: ");
			builder.Append(ID);
			builder.Append(" owner: ");
			builder.Append(owner);
			builder.Append(" complete: ");
			builder.Append(IsComplete);
			builder.Append(" type: ");
			builder.Append(type);
			builder.AppendLine();

			builder.AppendLine("Price:");
			// Price and Reward entries are listed one per line, indented by three spaces; reading
			// Reward here builds the cache if it is empty.
			foreach(var price in Price)
			{
				builder.Append("   ");
				builder.AppendLine(price.ToString());
			}

			builder.AppendLine("Reward:");
			foreach(var r in Reward)
			{
				builder.Append("   ");
				builder.AppendLine(r.ToString());
			}

			// The pooled builder is handed back through GetTextBeforeReturn, which also supplies
			// the returned text.
			return StringBuilderPool.Lazy.GetTextBeforeReturn(builder);
		}

		/// <summary>
		/// Each event below appends its suffix to this route, whose trade-type segment is filled by
		/// the GameTokens.TRADE_TYPE token; for example, SOLD lives at the trade route plus /done.
		/// </summary>
		private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(PlayerTrade), 
			"game/player/trade/{"+GameTokens.TRADE_TYPE+"}");

		/// <summary>
		/// Trade is complete.
		/// </summary>
		public static readonly EventTemplate<PlayerTrade, IPackObject>
		SOLD 					= routes.Require( "/done" );

		/// <summary>
		/// Trade price item was earned.
		/// </summary>
		public static readonly EventTemplate<PlayerTrade, GameEntityCount>
		DONE_PRICE_ITEM 		= routes.Require( "/done/price/item" );

		/// <summary>
		/// Trade reward item was earned.
		/// </summary>
		public static readonly EventTemplate<PlayerTrade, GameEntityCount>
		DONE_REWARD_ITEM 		= routes.Require( "/done/reward/item" );

		/// <summary>
		/// Trade price item was bought.
		/// </summary>
		public static readonly EventTemplate<PlayerTrade, GameEntityCount>
		BUY_PRICE_ITEM 			= routes.Require( "/buy/price/item" );

		/// <summary>
		/// Trade was given.
		/// </summary>
		public static readonly EventTemplate<PlayerTrade>
		GIVEN 					= routes.Require( "/start" );

		/// <summary>
		/// Trader was paid for his work.
		/// </summary>
		public static readonly EventTemplate<PlayerTrade, GameEntityCount>
		START_PRICE_ITEM 		= routes.Require( "/start/price/item" );

		/// <summary>
		/// Skip trade.
		/// </summary>
		public static readonly EventTemplate<PlayerTrade>
		SKIP 					= routes.Require( "/cancel" );

		/// <summary>
		/// Skip price was paid.
		/// </summary>
		public static readonly EventTemplate<PlayerTrade, GameEntityCount>
		SKIP_PRICE_ITEM 		= routes.Require( "/cancel/price/item" );

		/// <summary>
		/// "Skip" price was bought.
		/// </summary>
		public static readonly EventTemplate<PlayerTrade, GameEntityCount>
		SPEEDUP_PRICE_ITEM 		= routes.Require( "/speedup/price/item" );

		/// <summary>
		/// Skip currently active trade.
		/// </summary>
		public static readonly EventTemplate<PlayerTrade>
		SPEEDUP 				= routes.Require( "/speedup" );

		/// <summary>
		/// The skip timer ID.
		/// </summary>
		public int SkipTimerID { get; protected set; }

		/// <summary>
		/// Gets the trade skip.
		/// </summary>
		/// <value>The trade skip.</value>
		public PlayerGameContract SkipTimer
		{
			// An ID of 0 means no skip timer, and the setter stores 0 for null.
			get { return SkipTimerID > 0 ? Player.Commerce.GetGameContractByID(SkipTimerID) : null; }
			set { SkipTimerID = value != null ? value.ID : 0; }
		}

		public void SetSkipTimerID(int value)
		{
			// Stores the ID directly, without checking that a matching contract exists.
			SkipTimerID = value;
		}

		public Player Player { get; set; }

		public void GetPrice ( DynamicArray<GameEntityCount> buffer )
		{
			// Appends to the buffer without clearing it; Price comes straight from the job entity.
			if(Price!=null)
				buffer.AddRange( Price );
		}

		public void GetReward ( DynamicArray<GameEntityTransfer> buffer )
		{
			if(Reward != null)
				buffer.AddRange( Reward );
		}

		public void FixAssist ()
		{
			// An assist that is already set and is not a DefaultQuestAssist is kept unchanged.
			if(Assist != null && !(Assist is DefaultQuestAssist))
				return;

			if(OnQuest)
			{
				IQuestEntity entity = owner as IQuestEntity;
				if(entity != null)
					Assist = entity.Assist;
			}

			if(Assist == null || Assist is DefaultQuestAssist)
			{
				// Here entity refers to the JobEntity field again, because the quest local above
				// is scoped to its block; a job with a positive professionalID gets an assist
				// built from that item.
				if(entity.professionalID > 0)
					Assist = new QuestAssist(GameEntity.Item(entity.professionalID));
			}
		}
	}

}
