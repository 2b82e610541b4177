/*
 * Converts quest-style objectives to and from XML elements, in both directions. Each element
 * carries a numeric task code in the "entity" attribute, a target id in "objectid" and an optional
 * extra number in "value". ToObject switches on the task code and calls the matching objective
 * factory, usually after turning the id into a GameEntity. ToXml works the other way: it asks
 * ResolveCMSTaskType for the code and id, using type tests and the objective's Action, and adds
 * "value" only for codes whose reading stored it. Default hands out one shared instance, created
 * the first time it is read.
 */
using System;
using System.Xml.Linq;
using Brineria.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Brineria.Game.Xml
{
	/// <summary>
	/// Element name defaults to Task. The attribute names are public fields, so a caller can rename
	/// them on an instance before use.
	/// </summary>
	public class AdvanceableXml : XConverter<AdvanceableBase>
	{
		/// <summary>
		/// Backing field for Default: null until Default is first read, then the same instance is
		/// reused.
		/// </summary>
		protected static AdvanceableXml defaultConverter;

		/// <summary>
		/// Attribute with the numeric CMSTaskType code. ToObject refuses an element that lacks it.
		/// </summary>
		public XName xTaskType = "entity";
		/// <summary>
		/// Attribute with the target id. Read as 0 when it is missing.
		/// </summary>
		public XName xEntityId = "objectid";

		/// <summary>
		/// Attribute with the extra number. Read as 0 when missing, and written only for SpeakChar,
		/// the four challenge codes, TradeAtHome, OpenMauiChallenge and UpgradeStorage.
		/// </summary>
		public XName xAction = "value";

		public AdvanceableXml() : this("Task")
		{
		}

		public AdvanceableXml(XName name) : base(name)
		{
		}

		// это наш сингл
		public static AdvanceableXml Default 
		{
			get { return defaultConverter ?? (defaultConverter=new AdvanceableXml()); }
		}

		/// <summary>
		/// Builds one objective from one element. Returns null after logging an error when the code
		/// is missing or has no case; otherwise it returns the factory result for that code.
		/// </summary>
		public override AdvanceableBase ToObject(XElement xml) 
		{
			// The nullable cast gives null for a missing attribute, which takes the logged null
			// path. A non-numeric value makes the conversion throw instead.
			var taskType = (int?)xml.Attribute(xTaskType);
			if (taskType == null) {
				Debug.LogError(string.Format("task type expected {0}", xml));
				return null;
			}

			// Both fall back to 0. value matters only in the cases that copy it into an Extra or
			// extra field.
			var id = (int?)xml.Attribute(xEntityId) ?? 0;
			var value = (int?)xml.Attribute(xAction) ?? 0;

			//смотрим тайп задачи
			switch ((CMSTaskType)taskType.Value) {
				case CMSTaskType.StartBuilding:
					// Construction and city objectives take the raw id, while item, job,
					// collection, city and construction targets elsewhere are first wrapped
					// through GameEntity lookups.
					return ConstructionObjective.Build(id);

				case CMSTaskType.OpenConstruction:
					return ConstructionObjective.Open(id);

				case CMSTaskType.UpgradeConstrucion:
					return ConstructionObjective.Upgrade(id);

				case CMSTaskType.UnlockTerritory:
					return CityObjective.OpenTerritory(id);

				case CMSTaskType.CollectContract:
					return ConstructionObjective.CollectContractReward(id);

				case CMSTaskType.LaunchContract:
					return ConstructionObjective.LaunchContract(id);

				// Talk keeps the "value" attribute in Extra, and ToXml writes it back.
				case CMSTaskType.SpeakChar: {
					var talk = CreatureObjective.Talk(GameEntity.Item(id));
					talk.Extra = value;
					return talk;
				}

				case CMSTaskType.LaunchTradeContract:
					return ConstructionObjective.LaunchTradeContract(id);

				case CMSTaskType.CreatureWork:
					return CreatureObjective.Work(GameEntity.Item(id));

				case CMSTaskType.CollectItem:
					return InventoryObjective.DepositItem(GameEntity.Item(id));

				case CMSTaskType.SpendItem:
					return InventoryObjective.WithdrawItem(GameEntity.Item(id));

				case CMSTaskType.SpendMoney:
					// SpendMoney and EarnSC ignore objectid and always target GameEntity.Money.
					// ResolveCMSTaskType separates them from SpendItem and CollectItem by
					// comparing the entity with GameEntity.Money.
					return InventoryObjective.WithdrawItem(GameEntity.Money);

				case CMSTaskType.DoJob:
					return JobObjective.Complete(GameEntity.Job(id));

				case CMSTaskType.StartJob:
					return JobObjective.Start(GameEntity.Job(id));

				case CMSTaskType.TradeItem:
					return InventoryObjective.SaleItem(GameEntity.Item(id));

				case CMSTaskType.StartFriendVisit:
					return CityObjective.VisitIsland(id);

				case CMSTaskType.CompleteFriendVisit:
					return CityObjective.CompleteVisitIsland(id);

				case CMSTaskType.DoTrade:
					// A positive stored id is moved into the trade-job range: objectid 5 becomes
					// job 5 + TRADE_JOBS_OFFSET, and ResolveCMSTaskType subtracts the offset to
					// write 5 again. An id of 0 is not shifted. CompleteVillageTrade and
					// CompleteWorldTrade follow the same rule.
					id += (id > 0) ? Jobs.JobEntity.TRADE_JOBS_OFFSET : 0;
					return JobObjective.CompleteTrade(GameEntity.Job(id));

				case CMSTaskType.LaunchChest:
					return InventoryObjective.LaunchChest(GameEntity.Item(id));

				case CMSTaskType.OpenChest:
					return InventoryObjective.OpenChest(GameEntity.Item(id));

				case CMSTaskType.CollectChestReward:
					return InventoryObjective.CollectChestReward(GameEntity.Item(id));

				case CMSTaskType.ExchangeCollection:
					return InventoryObjective.ExchangeCollection(GameEntity.Collection(id));

				case CMSTaskType.CompleteMauiChallenge: {
					// Maui challenge objectives are built with 0 and Tala ones with 1, and
					// objectid is not used. ResolveCMSTaskType chooses the Maui codes when the
					// objective's ID is 0 and the Tala codes otherwise. value goes into extra so
					// ToXml can write it back.
					var complete = ChallengeObjective.Complete(0);
					complete.extra = value;
					return complete;
				}

				case CMSTaskType.CollectMauiChallengeReward: {
					var collectReward = ChallengeObjective.CollectReward(0);
					collectReward.extra = value;
					return collectReward;
				}

				case CMSTaskType.SwitchTime:
					return CityObjective.SwitchTime(id);

				case CMSTaskType.TradeAtHome: {
					var tradeAtHome = JobObjective.CompleteVisitTradeAtHome(GameEntity.Item(id));
					tradeAtHome.extra = value;
					return tradeAtHome;
				}

				case CMSTaskType.LevelUpProf:
					return CreatureObjective.LevelUp(GameEntity.Item(id));

				case CMSTaskType.OpenAchievementWindow:
					return UIObjective.OpenAchievements(GameEntity.City(id));

				case CMSTaskType.CollectWorldDecor:
					return JobObjective.CompleteWorldDecor(GameEntity.Job(id));

				case CMSTaskType.CompleteVillageTrade:
					id += (id > 0) ? Jobs.JobEntity.TRADE_JOBS_OFFSET : 0;
					return JobObjective.CompleteVillageTrade(GameEntity.Job(id));

				case CMSTaskType.ProduceCrop:
					return InventoryObjective.ProduceCrop(GameEntity.Item(id));

				case CMSTaskType.ProduceItem:
					return InventoryObjective.ProduceItem(GameEntity.Item(id));

				case CMSTaskType.ProfCollectXP:
					return CreatureObjective.CollectXP(GameEntity.Item(id));

				case CMSTaskType.CompleteWorldTrade:
					id += (id > 0) ? Jobs.JobEntity.TRADE_JOBS_OFFSET : 0;
					return JobObjective.CompleteWorldTrade(GameEntity.Job(id));

				case CMSTaskType.CollectWorldTradeItem:
					return InventoryObjective.CollectWorldTradeItem(GameEntity.Item(id));

				case CMSTaskType.CleanUpConstruction:
					return ConstructionObjective.CleanUp(id);

				case CMSTaskType.CleanUpTree:
					return ConstructionObjective.CleanUpTree(id);

				case CMSTaskType.CollectItemFromTree:
					return JobObjective.CollectItemFromTree(GameEntity.Item(id));

				case CMSTaskType.OpenTradeCanoeWindow:
					return UIObjective.OpenTradeCanoeWindow(GameEntity.City(id));

				case CMSTaskType.EarnSC:
					return InventoryObjective.DepositItem(GameEntity.Money);

				case CMSTaskType.CompletTalaChallenge: {
					var completeTalaChallenge = ChallengeObjective.Complete(1);
					completeTalaChallenge.extra = value;
					return completeTalaChallenge;
				}

				case CMSTaskType.OpenMauiChests:
					// This code reads back as an inventory objective. ResolveCMSTaskType also
					// emits it for a UI OpenWindow objective on the ChestsAltar layout, and such
					// an element loads as this inventory objective.
					return InventoryObjective.OpenMauiChest(GameEntity.Item(id));
				case CMSTaskType.CollectTalaChallengeReward: {
					var collectTalaChallengeReward = ChallengeObjective.CollectReward(1);
					collectTalaChallengeReward.extra = value;
					return collectTalaChallengeReward;
				}

				// DoNightJob builds CompleteNight and DoDayJob builds CompleteDay;
				// ResolveCMSTaskType maps them back, so each code round-trips to itself.
				case CMSTaskType.DoNightJob:
					return JobObjective.CompleteNight(GameEntity.Job(id));

				case CMSTaskType.DoDayJob:
					return JobObjective.CompleteDay(GameEntity.Job(id));

				case CMSTaskType.BuildFactory:
					return ConstructionObjective.BuildFactory(id);

				case CMSTaskType.BuyRecipe:
					return InventoryObjective.DepositRecipe(GameEntity.Item(id));

				case CMSTaskType.BuildByCategory:
					return ConstructionObjective.BuildByCategory(id);

				case CMSTaskType.OpenMauiChallenge: {
					// value is kept in extra so that ToXml writes it back; UpgradeStorage below
					// does the same.
					var task = UIObjective.OpenMauiChallenge(GameEntity.City(id));
					task.extra = value;
					return task;
				}

				case CMSTaskType.OpenBazaar:
					return UIObjective.OpenBazaar(GameEntity.City(id));
				case CMSTaskType.OpenWorldTrades:
					return UIObjective.OpenWorldTradeWindow(GameEntity.City(id));
				case CMSTaskType.ClickOnBuilding:
					return UIObjective.ClickOnBuilding(GameEntity.Construction(id));

				case CMSTaskType.UpgradeStorage: {
					var objective = InventoryObjective.UpgradeStorage(GameEntity.Item(id));
					objective.extra = value;
					return objective;
				}
				case CMSTaskType.OpenVisitTraderWindow:
					return UIObjective.OpenVisitTraderWindow(GameEntity.Item(id));
				case CMSTaskType.OpenTraderBoardWindow:
					return UIObjective.OpenTraderBoardWindow(GameEntity.Item(id));
				case CMSTaskType.HaveItem:
					return InventoryObjective.HaveItem(GameEntity.Item(id));
				case CMSTaskType.OpenCharTradeWindow:
					return UIObjective.OpenCharTradeWindow(GameEntity.Item(id));
				case CMSTaskType.BuildingsCount:
					return ConstructionObjective.BuildingsCount(id);
				// Logs the whole element and returns null, so callers must expect null for any
				// code without a case.
				default:
					Debug.LogError(string.Format("unsupported task: {0}", xml));
					return null;
			}
		}

		/// <summary>
		/// Returns null for objectives with no task code. The "value" attribute is written only for
		/// the task codes whose reading keeps it as the objective's extra value.
		/// </summary>
		public override XElement ToXml(AdvanceableBase value)
		{
			int targetId;
			int? action = null;
			// Also yields the id to write, already moved back out of the trade-job range for trade
			// codes.
			var taskType = ResolveCMSTaskType(value, out targetId);
			if (taskType == CMSTaskType.None) {
				return null;
			}
			// Each cast matches the objective type that ResolveCMSTaskType tested before returning
			// that code, so these casts hold.
			switch (taskType) {
				case CMSTaskType.SpeakChar:
					action = ((CreatureObjective) value).Extra;
					break;
				case CMSTaskType.CompleteMauiChallenge:
				case CMSTaskType.CollectMauiChallengeReward:
				case CMSTaskType.CompletTalaChallenge:
				case CMSTaskType.CollectTalaChallengeReward:
					action = ((ChallengeObjective) value).extra;
					break;
				case CMSTaskType.TradeAtHome:
					action = ((JobObjective) value).extra;
					break;
				case CMSTaskType.OpenMauiChallenge:
					action = ((UIObjective) value).extra;
					break;
				case CMSTaskType.UpgradeStorage:
					action = ((InventoryObjective) value).extra;
					break;
			}
			// Example: a SpeakChar objective on entity 7 with Extra 2 gives objectid="7",
			// entity="14" and value="2".
			var xml = new XElement(XName,
				new XAttribute(xEntityId, targetId),
				new XAttribute(xTaskType, (int) taskType)
			);
			// action stays null for every code not listed above, so their elements have no value
			// attribute.
			if (action != null) {
				xml.Add(new XAttribute(xAction, action.Value));
			}
			return xml;
		}

		/// <summary>
		/// Tests the objective against each known objective type in turn, sets id from its Entity
		/// and maps its Action to a code. An Action with no case throws ArgumentOutOfRangeException
		/// for every type except UIObjective, which falls through. When no type matches, the result
		/// is None.
		/// </summary>
		public static CMSTaskType ResolveCMSTaskType(AdvanceableBase value, out int id)
		{
			// id stays 0 for challenge objectives and when the result is None.
			id = 0;
			var constructionObjective = value as ConstructionObjective;
			if (constructionObjective != null) {
				id = constructionObjective.Entity.ID;
				switch (constructionObjective.Action) {
					case ConstractionAction.Build:
						return CMSTaskType.StartBuilding;
					case ConstractionAction.Open:
						return CMSTaskType.OpenConstruction;
					case ConstractionAction.Upgrade:
						return CMSTaskType.UpgradeConstrucion;
					case ConstractionAction.LaunchContract:
						return CMSTaskType.LaunchContract;
					case ConstractionAction.CollectContractReward:
						return CMSTaskType.CollectContract;
					case ConstractionAction.LaunchTradeContract:
						return CMSTaskType.LaunchTradeContract;
					case ConstractionAction.CleanUp:
						return CMSTaskType.CleanUpConstruction;
					case ConstractionAction.CleanUpTree:
						return CMSTaskType.CleanUpTree;
					case ConstractionAction.BuildFactory:
						return CMSTaskType.BuildFactory;
					case ConstractionAction.BuildByCategory:
						return CMSTaskType.BuildByCategory;
					case ConstractionAction.BuildingsCount:
						return CMSTaskType.BuildingsCount;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			var creatureObjective = value as CreatureObjective;
			if (creatureObjective != null) {
				id = creatureObjective.Entity.ID;
				switch (creatureObjective.Action) {
					case CreatureAction.Talk:
						return CMSTaskType.SpeakChar;
					case CreatureAction.Work:
						return CMSTaskType.CreatureWork;
					case CreatureAction.CollectXP:
						return CMSTaskType.ProfCollectXP;
					case CreatureAction.ProfLevelUp:
						return CMSTaskType.LevelUpProf;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			var cityObjective = value as CityObjective;
			if (cityObjective != null) {
				id = cityObjective.Entity.ID;
				switch (cityObjective.Action) {
					case CityAction.OpenTerritory:
						return CMSTaskType.UnlockTerritory;
					case CityAction.VisitIsland:
						return CMSTaskType.StartFriendVisit;
					case CityAction.CompleteVisitIsland:
						return CMSTaskType.CompleteFriendVisit;
					case CityAction.SwitchTime:
						return CMSTaskType.SwitchTime;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			var uiObjective = value as UIObjective;
			if (uiObjective != null) {
				id = uiObjective.Entity.ID;
				switch (uiObjective.Action) {
					case UIAction.OpenWindow:
						// OpenWindow objectives are told apart by their value, read as a layout
						// byte; a TradePort layout, for example, gives OpenTradeCanoeWindow. An
						// unlisted layout, or an unlisted UI Action, moves on to the later type
						// tests and ends with None unless one of them matches.
						switch ((Game.UI.ConstructionInfoLayout.LayoutType) ((byte) uiObjective.value)) {
							case Game.UI.ConstructionInfoLayout.LayoutType.TradePort:
								return CMSTaskType.OpenTradeCanoeWindow;
							case Game.UI.ConstructionInfoLayout.LayoutType.ChestsAltar:
								return CMSTaskType.OpenMauiChests;
							case Game.UI.ConstructionInfoLayout.LayoutType.MauiChallenge:
								return CMSTaskType.OpenMauiChallenge;
							case Game.UI.ConstructionInfoLayout.LayoutType.Achievements:
								return CMSTaskType.OpenAchievementWindow;
							case Game.UI.ConstructionInfoLayout.LayoutType.WorldTrade:
								return CMSTaskType.OpenWorldTrades;
							case Game.UI.ConstructionInfoLayout.LayoutType.Bazaar:
								return CMSTaskType.OpenBazaar;
						}
						break;
					case UIAction.ClickOnBuilding:
						return CMSTaskType.ClickOnBuilding;
					case UIAction.OpenVisitTraderWindow:
						return CMSTaskType.OpenVisitTraderWindow;
					case UIAction.OpenTraderBoardWindow:
						return CMSTaskType.OpenTraderBoardWindow;
					case UIAction.OpenCharTradeWindow:
						return CMSTaskType.OpenCharTradeWindow;
				}
			}
			var inventoryObjective = value as InventoryObjective;
			if (inventoryObjective != null) {
				id = inventoryObjective.Entity.ID;
				switch (inventoryObjective.Action) {
					case InventoryAction.DepositItem:
						// Compares the entity with GameEntity.Money using ==, which chooses EarnSC
						// or SpendMoney over the item codes.
						return (inventoryObjective.Entity == GameEntity.Money) ? CMSTaskType.EarnSC : CMSTaskType.CollectItem;
					case InventoryAction.WithdrawItem:
						return (inventoryObjective.Entity == GameEntity.Money) ? CMSTaskType.SpendMoney : CMSTaskType.SpendItem;
					case InventoryAction.SaleEntity:
						return CMSTaskType.TradeItem;
					case InventoryAction.LaunchChest:
						return CMSTaskType.LaunchChest;
					case InventoryAction.OpenChest:
						return CMSTaskType.OpenChest;
					case InventoryAction.CollectChestReward:
						return CMSTaskType.CollectChestReward;
					case InventoryAction.ExchangeCollection:
						return CMSTaskType.ExchangeCollection;
					case InventoryAction.CollectWorldTradeItem:
						return CMSTaskType.CollectWorldTradeItem;
					case InventoryAction.ProduceCrop:
						return CMSTaskType.ProduceCrop;
					case InventoryAction.ProduceItem:
						return CMSTaskType.ProduceItem;
					case InventoryAction.OpenMauiChest:
						return CMSTaskType.OpenMauiChests;
					case InventoryAction.DepositRecipe:
						return CMSTaskType.BuyRecipe;
					case InventoryAction.UpgradeStorage:
						return CMSTaskType.UpgradeStorage;
					case InventoryAction.HaveItem:
						return CMSTaskType.HaveItem;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			var jobObjective = value as JobObjective;
			if (jobObjective != null) {
				id = jobObjective.Entity.ID;
				switch (jobObjective.Action) {
					case JobAction.Complete:
						return CMSTaskType.DoJob;
					case JobAction.Start:
						return CMSTaskType.StartJob;
					case JobAction.CompleteTrade:
						// Undoes the offset that ToObject adds: job id 5 + TRADE_JOBS_OFFSET is
						// written as 5.
						id -= Jobs.JobEntity.TRADE_JOBS_OFFSET;
						return CMSTaskType.DoTrade;
					case JobAction.CompleteVisitTradeAtHome:
						return CMSTaskType.TradeAtHome;
					case JobAction.CompleteWorldDecor:
						return CMSTaskType.CollectWorldDecor;
					case JobAction.CompleteVillageTrade:
						id -= Jobs.JobEntity.TRADE_JOBS_OFFSET;
						return CMSTaskType.CompleteVillageTrade;
					case JobAction.CompleteWorldTrade:
						id -= Jobs.JobEntity.TRADE_JOBS_OFFSET;
						return CMSTaskType.CompleteWorldTrade;
					case JobAction.CollectItemFromTree:
						return CMSTaskType.CollectItemFromTree;
					case JobAction.CompleteDay:
						return CMSTaskType.DoDayJob; 
					case JobAction.CompleteNight:
						return CMSTaskType.DoNightJob;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			var challengeObjective = value as ChallengeObjective;
			if (challengeObjective != null) {
				switch (challengeObjective.Action) {
					case ChallengeAction.Complete:
						// ID 0 gives the Maui codes and any other ID gives the Tala codes, which
						// pairs with the 0 and 1 that ToObject passes.
						return (challengeObjective.ID == 0) ? CMSTaskType.CompleteMauiChallenge : CMSTaskType.CompletTalaChallenge;
					case ChallengeAction.CollectReward:
						return (challengeObjective.ID == 0) ? CMSTaskType.CollectMauiChallengeReward : CMSTaskType.CollectTalaChallengeReward;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			// ToXml treats None as having no element and returns null.
			return CMSTaskType.None;
		}

		/// <summary>
		/// Codes stored as integers in the task-type attribute. ToXml writes (int) and ToObject
		/// casts back, so changing a number changes what existing XML means. None (0) marks an
		/// objective with no code.
		/// </summary>
		public enum CMSTaskType {
			None = 0,

			StartBuilding = 8,
			OpenConstruction = 9,
			UpgradeConstrucion = 10,
			UnlockTerritory = 11,
			CollectContract = 12,
			LaunchContract = 13,
			SpeakChar = 14,
			CreatureWork = 15,
			CollectItem = 16,
			SpendItem = 17,
			DoJob = 18,
			StartJob = 19,
			/// <summary>
			/// SpeedupJob and SpeedupContract have no case in ToObject or in ResolveCMSTaskType, so
			/// elements with these codes load as null.
			/// </summary>
			SpeedupJob = 20,
			SpeedupContract = 21,
			LaunchTradeContract = 22,
			TradeItem = 23,
			StartFriendVisit = 24,
			CompleteFriendVisit = 25,
			DoTrade = 26,
			LaunchChest = 27,
			OpenChest = 28,
			CollectChestReward = 29,
			ExchangeCollection = 30,
			CompleteMauiChallenge = 31,
			CollectMauiChallengeReward = 32,
			SwitchTime = 33,
			TradeAtHome = 34,
			LevelUpProf = 35,
			OpenAchievementWindow = 36,
			CollectWorldDecor = 37,
			CompleteVillageTrade = 38,
			ProduceCrop = 39,
			ProduceItem = 40,
			SpendMoney = 41,
			ProfCollectXP = 42,
			CompleteWorldTrade = 43,
			CollectWorldTradeItem = 44,
			CleanUpConstruction = 45,
			CleanUpTree = 46,
			CollectItemFromTree = 47,
			OpenTradeCanoeWindow = 48,
			EarnSC = 49,
			CompletTalaChallenge = 50,
			OpenMauiChests = 51,
			CollectTalaChallengeReward = 52,
			DoNightJob=53,
			DoDayJob=54,
			BuildFactory = 55,
			BuyRecipe = 56,
			BuildByCategory = 57,
			OpenMauiChallenge = 58,
			OpenBazaar = 59,
			OpenVisitTraderWindow = 60,
			UpgradeStorage = 61,
			ClickOnBuilding = 62,
			OpenWorldTrades = 63,
			OpenTraderBoardWindow = 64,
			HaveItem = 65,
			OpenCharTradeWindow = 66,
			BuildingsCount=67
		}

	}
}
