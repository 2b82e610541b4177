/*
 * Turns raw XML text into game entity lists and configs, one config per method. Every Load method
 * except LoadLanguage gives a new XFile and the raw string to Parse, which builds and loads the
 * document. The method then reads the result fields inside a using block, so the XFile is disposed
 * as soon as they are read. The methods share no state except the public fields, so they can run
 * in any order. When parsing fails, the exception leaves the Load method before its field is set.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Assets.Project.Game.Entity;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria.Game.AI;
using Brineria.Game.Config;
using Brineria.Game.Jobs;
using Brineria.Game.Xml;
using Brineria.Xml;
using CityBuilder.Buildings.Wrappers;

namespace Brineria.Game.Loading
{
	/// <summary>
	/// Parses the content configs through their XFiles; each Load* method fills the fields named
	/// after its config, and the caller copies them into GameData.
	/// </summary>
	public class XmlLoading : DisposableObject
	{
		/// <summary>
		/// Each field stays null until its Load method runs, and a second call replaces it with the
		/// result of the new parse.
		/// </summary>
		public List<DecorEntity> decorEntities;
		public List<BuildingEntity> constructions;
		public List<BuildingModuleEntity> constructionModules;
		public List<ItemEntity> items;
		public List<ItemCollectionEntity> itemCollections;
		/// <summary>
		/// gameSettings and constructionSettings hold single objects or interfaces rather than
		/// lists, because both come from the one dynamic settings section.
		/// </summary>
		public GameSettingsEntity gameSettings;
		public IList<BuildSettingsEntity> constructionSettings;
		public List<ContractEntity> contracts;
		public List<WaypointGroupEntity> interationWaypoints;
		public List<EffectEntity> effects;
		public List<EffectEventEntity> effectEvents;
		public Language language;
		public List<IQuestEntity> quests;
		public List<IQuestEntity> achievements;
		public List<OutfitTextureEntity> outfitTextureEntities;
		public List<OutfitEntity> outfitEntities;
		public List<CreatureEntity> npcEntities;
		public List<CityMapEntity> citiEntities;
		public List<InteractionEntity> interactions;
		public List<JobEntity> jobEntities;
		public List<EraEntity> eraEntities;
		public List<ConstructionSiteEntity> constructionSites;
		public List<ToolEntity> tools;
		public List<PetEntity> pets;
		public List<ItemConfigEntity> itemConfigs;
		public List<LevelUpConfigEntity> levelUpConfig;
		public List<StorageConfigEntity> storagesConfig;
		public List<ChestEntity> chests;
		public List<TraderEntity> traders;
		public List<DialogEntity> dialogs;
		/// <summary>
		/// The trade, visitor, chest, wildlife and dynamic configs are single objects, each read
		/// from its own file.
		/// </summary>
		public VillageTradesConfig villageTradesConfig;
		public DynamicConfig dynamicConfig;
		public List<OfferEntity> offerEntities;
		public WorldTradesConfig worldTradesConfig;
		public List<RouteSection> routes;
		public List<ChallengeConfig> challenges;
		public VisitTraderConfig visitTradersConfig;
		public ChestsConfig chestsConfig;
		public WildLifeConfig wildLifeConfig;
		public List<FlowEntity> flowEntities;
		public List<PaymentBountyEntity> bankConfig;
		/// <summary>
		/// The only field of DynamicArray type; it is filled by LoadDiscounts.
		/// </summary>
		public DynamicArray<DiscountEntity> discountEntities;

		/// <summary>
		/// XDocument.Parse throws XmlException on malformed text before Load runs. Otherwise Load
		/// reads the tree into the file's own fields, and the same instance is returned typed as T,
		/// so callers can read those fields directly inside their using block.
		/// </summary>
		private static T Parse<T>(T file, string raw) where T : XFile
		{
			file.Document = XDocument.Parse(raw);
			file.Load();
			return file;
		}

		public void LoadDecors(string raw)
		{
			// The using block disposes the XFile once the field is assigned.
			using (var file = Parse(new DecorEntityXFile(), raw))
				decorEntities = file.decorEntities;
		}

		public void LoadConstructions(string raw)
		{
			using (var file = Parse(new ConstructionsXFile(), raw))
				constructions = file.constructions;
		}

		public void LoadConstructionModules(string raw)
		{
			using (var file = Parse(new ConstructionModulesXFile(), raw))
				constructionModules = file.modules;
		}

		/// <summary>
		/// One collections file yields both the item list and the item collections, so the two
		/// fields always change together.
		/// </summary>
		public void LoadCollections(string raw)
		{
			using (var file = Parse(new CollectionsXFile(), raw))
			{
				items = file.items;
				itemCollections = file.itemCollections;
			}
		}

		public void LoadDynamicSettings(string raw)
		{
			using (var file = Parse(new DynamicSettingsXFile(), raw))
			{
				// Both values come from the same dynamicSettings member of one parsed file.
				gameSettings = file.dynamicSettings.settings;
				constructionSettings = file.dynamicSettings.buildSettings;
			}
		}

		public void LoadContracts(string raw)
		{
			using (var file = Parse(new ContractsXFile(), raw))
				contracts = file.contracts;
		}

		public void LoadInteractionWaypoints(string raw)
		{
			// Unlike the other loaders, this XFile takes its element reader in its constructor,
			// here a WaypointGroupEntityXml created with "Entry".
			using (var file = Parse(new WaypointEntityXFile(new WaypointGroupEntityXml("Entry")), raw))
				interationWaypoints = file.waypoints;
		}

		public void LoadEffects(string raw)
		{
			// One effects file yields both the effects and their events.
			using (var file = Parse(new EffectsXFile(), raw))
			{
				effects = file.effects;
				effectEvents = file.effectEvents;
			}
		}

		public void LoadLanguage(string raw)
		{
			// Language loading skips Parse: LanguageXml reads the raw string itself, and
			// GetLanguage is called before the using block disposes it.
			using (var xml = new LanguageXml())
			{
				xml.Load(raw);
				language = xml.GetLanguage();
			}
		}

		public void LoadQuests(string raw)
		{
			using (var file = Parse(new QuestsXFile(), raw))
				quests = file.quests;
		}

		public void LoadAchievements(string raw)
		{
			// Achievements use the quest format, so the same QuestsXFile type parses them; only
			// the target field differs from LoadQuests.
			using (var file = Parse(new QuestsXFile(), raw))
				achievements = file.quests;
		}

		public void LoadOutfitTextures(string raw)
		{
			using (var file = Parse(new OutfitTextureEntityXFile(), raw))
				outfitTextureEntities = file.outfitTextureEntities;
		}

		public void LoadOutfitEntities(string raw)
		{
			using (var file = Parse(new OutfitEntityXFile(), raw))
				outfitEntities = file.outfitEntitities;
		}

		public void LoadNpcEntities(string raw)
		{
			using (var file = Parse(new NpcEntitiesXFile(), raw))
				npcEntities = file.npcEntities;
		}

		public void LoadCities(string raw)
		{
			using (var file = Parse(new CityMapEntityXFile(), raw))
				citiEntities = file.cityEntities;
		}

		public void LoadInteractions(string raw)
		{
			using (var file = Parse(new InteractionEntityXFile(), raw))
				interactions = file.interactions;
		}

		public void LoadJobs(string raw)
		{
			using (var file = Parse(new JobEntityXFile(), raw))
				jobEntities = file.jobEntities;
		}

		public void LoadEras(string raw)
		{
			using (var file = Parse(new EraEntityXFile(), raw))
				eraEntities = file.eraEntities;
		}

		public void LoadConstructionSiteEntities(string raw)
		{
			using (var file = Parse(new ConstructionSiteEntityXFile(), raw))
				constructionSites = file.constructionSites;
		}

		public void LoadTools(string raw)
		{
			using (var file = Parse(new ToolEntityXFile(), raw))
				tools = file.tools;
		}

		public void LoadPets(string raw)
		{
			using (var file = Parse(new PetEntityXFile(), raw))
				pets = file.pets;
		}

		public void LoadItemsConfig(string raw)
		{
			using (var file = Parse(new ItemConfigXFile(), raw))
				itemConfigs = file.itemConfigs;
		}

		public void LoadLevelUpConfig(string raw)
		{
			using (var file = Parse(new LevelUpConfigEntityXFile(), raw))
				levelUpConfig = file.levelUpConfig;
		}

		public void LoadStoragesConfig(string raw)
		{
			using (var file = Parse(new StorageConfigEntityXFile(), raw))
				storagesConfig = file.storageConfigs;
		}

		public void LoadChests(string raw)
		{
			using (var file = Parse(new ChestEntityXFile(), raw))
				chests = file.chestEntities;
		}

		public void LoadTraders(string raw)
		{
			using (var file = Parse(new TraderEntityXFile(), raw))
				traders = file.traderEntities;
		}

		public void LoadDialogs(string raw)
		{
			using (var file = Parse(new DialogEntityXFile(), raw))
				dialogs = file.dialogEntities;
		}

		public void LoadVillageTradesConfig(string raw)
		{
			using (var file = Parse(new VillageTradesConfigXFile(), raw))
				villageTradesConfig = file.villageTradesConfig;
		}

		public void LoadDynamicConfig(string raw)
		{
			using (var file = Parse(new DynamicConfigXFile(), raw))
				dynamicConfig = file.dynamicConfig;
		}

		public void LoadOffers(string raw)
		{
			using (var file = Parse(new OfferEntityXFile(), raw))
				offerEntities = file.offerEntities;
		}

		public void LoadWolrdTradesConfig(string raw)
		{
			using (var file = Parse(new WorldTradesConfigXFile(), raw))
				worldTradesConfig = file.worldTradesConfig;
		}

		public void LoadRoutes(string raw)
		{
			// Routes are read from the file's sections field.
			using (var file = Parse(new RoutesXFile(), raw))
				routes = file.sections;
		}

		public void LoadChallengesConfig(string raw)
		{
			using (var file = Parse(new ChallengeConfigXFile(), raw))
				challenges = file.challenges;
		}

		public void LoadVisitTradersConfig(string raw)
		{
			using (var file = Parse(new VisitTraderConfigXFile(), raw))
				visitTradersConfig = file.visitTradersConfig;
		}

		public void LoadChestsConfig(string raw)
		{
			using (var file = Parse(new ChestsConfigXFile(), raw))
				chestsConfig = file.chestsConfig;
		}

		public void LoadWildLifeConfig(string raw)
		{
			using (var file = Parse(new WildLifeConfigXFile(), raw))
				wildLifeConfig = file.wildLifeConfig;
		}

		public void LoadFlowConfig(string raw)
		{
			using (var file = Parse(new FlowEntityConfigXFile(), raw))
				flowEntities = file.flowEntities;
		}

		public void LoadBankConfig(string raw)
		{
			using (var file = Parse(new BankConfigXFile(), raw))
				bankConfig = file.bankConfig;
		}

		public void LoadDiscounts(string raw)
		{
			// Discounts arrive as a DynamicArray, unlike the List fields of the other loaders.
			using (var file = Parse(new DiscountsEntityXFile(), raw))
				discountEntities = file.discountEntities;
		}
	}
}
