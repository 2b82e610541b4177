/*
 * Converts a player save between an in-memory PlayerSave and a LINQ to XML tree, with one reader
 * per file version. Loading starts at PlayerSaveXml.ToObject, which reads the root's "version"
 * attribute and hands the element to the matching V1–V4 converter. Saving always goes through
 * RecentVersion: it builds the tree, then PlayerSaveXml renames the root to "PlayerSave" and
 * stamps the version number. V2 holds both the reader and writer that later versions inherit. Each
 * version converter sets its sub-converters and element names in its constructor, and ToObject and
 * ToXml then walk the tree child by child.
 */
using System.Xml.Linq;
using UnityEngine;
using Brineria.Xml;
using Brineria.Game.AI;
using BRARIMEX.Collections;

namespace Brineria.Game.Xml
{
	/// <summary>
	/// Top-level converter that checks the file version and delegates the body of the save to a
	/// nested version converter.
	/// </summary>
	public class PlayerSaveXml : XConverter<PlayerSave>
	{
		/// <summary>
		/// Attribute name, set to "version" in the constructor; ToObject reads it and ToXml writes
		/// it.
		/// </summary>
		public System.Xml.Linq.XName VersionXName;

		/// <summary>
		/// Protected default conveter.
		/// </summary>
		protected static PlayerSaveXml defaultConverter;

		/// <summary>
		/// Gets the default converter to use when deserializing XML elements.
		/// </summary>
		public static PlayerSaveXml Default
		{
			// Created on first access and then reused for every later call.
			get { return defaultConverter ?? (defaultConverter = new PlayerSaveXml()); }
		}

		public PlayerSaveXml()
			: base((XName)"PlayerSave")
		{
			VersionXName = (XName)"version";
		}

		/// <summary>
		/// Convert xml version of file into player save class.
		/// </summary>
		public override PlayerSave ToObject(XElement xml)
		{
			// A missing attribute casts to null and falls back to int.MinValue, which serves as
			// the "no version" marker below.
			int version = (int?)xml.Attribute(VersionXName) ?? int.MinValue;

			if (version == int.MinValue)
			{
				Debug.LogError("XML document does not contain version field! Contents:\n" + xml.Document);
				return null;
			}

			// A null here means either the version is unknown (DoToObject has already logged it)
			// or the version converter rejected the element.
			PlayerSave save = DoToObject(xml, version);
			if (save == null)
			{
				return null;
			}
			// Overwrites whatever the version converter stored, so the save records the number
			// read from the file. A version 3 file therefore keeps 3 even though V2's reader built
			// it.
			save.Version = version;
			
			return save;
		}

		public override XElement ToXml(PlayerSave value)
		{
			// RecentVersion chains down to the V2 writer, so every save is written in that layout
			// and tagged with RecentVersion's number, currently 4.
			RecentVersion converter = new RecentVersion();
			XElement xml = converter.ToXml(value);
			if (xml == null)
			{
				return null;
			}

			//Update Xml container with version.
			xml.Name = XName;
			// The version attribute is added last, after the converter has filled the element, and
			// it sits on the renamed root that ToObject reads.
			xml.Add(new XAttribute(VersionXName, converter.Version));

			return xml;
		}

		protected PlayerSave DoToObject(XElement xml, int version)
		{
			// Versions 3 and 4 add no reading logic of their own and run V2.ToObject. The only
			// difference is the Version value, which V2 passes to MapConfigStorage.ByVesion when
			// building city maps.
			switch (version)
			{
				case 1: { return new V1().ToObject(xml); }
				case 2: { return new V2().ToObject(xml); }
				case 3: { return new V3().ToObject(xml); }
				case 4: { return new V4().ToObject(xml); }
			}
			Debug.LogError("Unknown file version: " + version);
			return null;
		}
	
		/// <summary>
		/// Reader for the oldest layout, a single city with player data in one "Player" element.
		/// Later versions subclass it and reuse its attribute names and converters.
		/// </summary>
		public class V1 : FileVersion
		{
			/// <summary>
			/// Element name for the block that holds the intro flag; V2 changes the intro attribute
			/// name but keeps this field.
			/// </summary>
			public System.Xml.Linq.XName miscXName;

			public System.Xml.Linq.XName playedIntroXName;
			
			//Converters
			
			public XConverter<RoadEntity> roadXml;


			public XConverter<GameEntityCount> entityXml;
			
			public XConverter<CameraControl.Preset> cameraPresetXml;
			
			public XConverter<PlayerBuilding> playerBuildingXml;
			
			public XConverter<PlayerQuestLog> playerQuestLogXml;
			
			/// <summary>
			/// Parameterless form used by DoToObject; the root name only matters when writing.
			/// </summary>
			public V1() : this((XName)"ROOT") { }

			
			public XName xID = (XName)"id";
			public XName xXP = (XName)"xp";
			public XName xLevel = (XName)"level";
			public XName xMoney = (XName)"money";
			public XName xCoins = (XName)"coins";

			
			/// <summary>
			/// Builds the sub-converters with their V1 element names. V2's constructor runs after
			/// this one and renames some of them.
			/// </summary>
			public V1(System.Xml.Linq.XName name) : base(name)
			{
				miscXName = (XName)"Misc";
				playedIntroXName = (XName)"intro";

				roadXml = new RoadXml("Roads");
				entityXml = new GameEntityCountXml("Entity");
				cameraPresetXml = new CameraControlPresetXml("Camera");
				playerBuildingXml = new PlayerBuildingXml("Building");
				playerQuestLogXml = new PlayerQuestLogXml("QuestLog");
			}

			public override int Version { get { return 1; } }

			/// <summary>
			/// Expects a "Player" child and reads its attributes directly. Any attribute that is
			/// missing falls back to a default: 0 for id, xp, money and coins, and 1 for level.
			/// </summary>
			public override PlayerSave ToObject(XElement root)
			{
				// V1 passes its own Version to the PlayerSave constructor. V2 calls the
				// one-argument constructor instead.
				PlayerSave save = new PlayerSave(null, Version);
				XElement xmlPlayer = root.Element((XName)"Player");

				//Player Profile

				Player player = save.player = new Player();
				player.SetPlayerID((int?)xmlPlayer.Attribute(xID) ?? 0);
				player.XP = (int?)xmlPlayer.Attribute(xXP) ?? 0;
				player.Level = (int?)xmlPlayer.Attribute(xLevel) ?? 1;
				player.Money = (int?)xmlPlayer.Attribute(xMoney) ?? 0;
				player.Coins = (int?)xmlPlayer.Attribute(xCoins) ?? 0;

				PlayerCity city = player.City;

				XElement xmlMisc = root.Element(miscXName);
				if (xmlMisc != null)
				{
					// A missing attribute counts as true, so only an explicit intro="false" marks
					// the default level's intro as played.
					if (((bool?)xmlMisc.Attribute(playedIntroXName) ?? true) == false)
					{
						//Lazy compatibility for old players
						save.Tutorial.LazyPlayedIntro.Add((string)GameLevels.Default);
					}
				}

				//Inventory
				foreach (var element in entityXml.ToObjects(root))
				{
					// V1 stores entity counts directly under the root. Each count goes into the
					// storage that the inventory picks for that entity.
					PlayerStorage storage = player.Inventory.RequireStorage(element.entity);
					storage[element.entity] = element.count;
				}

				// Buildings and roads come from inside the Player element and go into the player's
				// single city.
				foreach (var building in playerBuildingXml.ToObjects(xmlPlayer))
				{
					city.AddBuilding(building);
				}

				foreach (var road in roadXml.ToObjects(xmlPlayer))
				{
					city.Entity.AddRoad(road);
				}

				// May be null when the file has no quest log, because V1 has no fallback here,
				// unlike V2.
				save.Quests = playerQuestLogXml.ToFirstObject(root);
				return save;
			}
		}

		/// <summary>
		/// Player Save File Version: 2
		/// </summary>
		public class V2 : V1
		{
			//Converters
			public XConverter<PlayerContract> playerContractXml;
			public XConverter<PlayerProfile> playerProfileXml;
			public XConverter<PlayerIntroEntity> playerIntroXml;
			public XConverter<BuildingOpeningFlowEntity> flowXml;
			public XConverter<PlayerStaff> staffXml;
			public XConverter<PlayerStorage> storageXml;
			public XConverter<Brineria.Game.Trades.PlayerTrades> playerTradesXml;
			public XConverter<PlayerChests> playerChestsXml;
			public XConverter<PlayerCollections> playerCollectionsXml;
			public XConverter<PlayerTraders> playerTradersXml;
			public XConverter<PlayerChallenges> playerChallengesXml;
			public XConverter<Brineria.Game.Data.PlayerContractsSave> contractsSaveXml;
			public XConverter<PlayerAchievementsLog> achievementsXml;
			public XConverter<PlayerOffers> playerOffersXml;
			public XConverter<PlayerDiscounts> playerDiscounts;
			public XConverter<BRARIMEX.Serialization.IPackObject> statisticsPackXml;
			public XConverter<PlayerABStats> playerABStatsXml;
			public XConverter<PlayerVault> vaultXml;
			public XConverter<PlayerMisc> miscXml;

			/// <summary>
			/// Used by DoToObject and, through V3 and V4, by RecentVersion, so the written root is
			/// first named "ROOT" until PlayerSaveXml renames it.
			/// </summary>
			public V2() : this((XName)"ROOT") { }

			public System.Xml.Linq.XName cityXName = (XName)"City";
			public System.Xml.Linq.XName roadsXName = (XName)"Roads";
			
			public System.Xml.Linq.XName commerceXName = (XName)"Commerce";
			public System.Xml.Linq.XName contractsXName = (XName)"Contracts";
			
			public System.Xml.Linq.XName inventoryXName = (XName)"Inventory";
			public System.Xml.Linq.XName storageXName = (XName)"Storage";

			public System.Xml.Linq.XName constructionsXName = (XName)"Constructions";

			public System.Xml.Linq.XName sceneXName = (XName)"Scene";
			public System.Xml.Linq.XName sceneLevelXName = (XName)"name";
			public System.Xml.Linq.XName flowsXName = (XName)"Flows";
			public System.Xml.Linq.XName staffXName = (XName)"Staff";
			
			public XName TerritoriesXName = (XName)"Territories";


			public XName EraXName = (XName)"era";

			public XName xIDS = (XName)"ids";
			
			public XName xLocalTime = (XName)"localTime";
			public XName xVisitTime = (XName)"visitTime";

			public XName xTimestamp = (XName)"timestamp";

			public XName xActive = (XName) "active";
			public XName xPopulation = (XName) "population";
			public XName xUnlocked = (XName) "cityUnlocked";

			public XName xOfflineID = (XName) "offlineID";

			public XName xCreationTime = (XName) "creationTime";

			/// <summary>
			/// The V1 constructor has already run, so the assignments below replace the V1 element
			/// names. Roads are read as "Road" elements and buildings as "Construction" elements
			/// inside their per-city containers.
			/// </summary>
			public V2(System.Xml.Linq.XName name) : base(name)
			{
				playedIntroXName = (XName)"playMovie";

				roadXml.XName = (XName)"Road";
				playerBuildingXml.XName = (XName)"Construction";

				playerContractXml = new PlayerContractXml("Contract");
				playerProfileXml = new PlayerProfileXml("Profile");
				playerIntroXml = new PlayerIntroXml();
				staffXml = new PlayerStaffXml("Staff");
				flowXml = new BuildingOpeningFlowXml("Flow");
				// The per-storage converter uses "Inventory" as its element name. The flat entity
				// list is written under "Storage" instead, so the two element names are swapped
				// relative to what they hold.
				storageXml = new PlayerStorageXml(inventoryXName);
				playerTradesXml = new PlayerTradesXml("Trades");
				playerChestsXml = new PlayerChestsXml();
				playerCollectionsXml = new PlayerCollectionsXml();
				playerTradersXml = new PlayerTradersXml();
				playerChallengesXml = new PlayerChallengesXml();
				contractsSaveXml = new PlayerContractsSaveXml("ContractsFile");
				achievementsXml = new PlayerAchievementsLog.XML();
				playerOffersXml = new PlayerOffersXml();
				playerDiscounts = new PlayerDiscountsXml();
				statisticsPackXml = new FlatPackObjectXml("Statistics");
				playerABStatsXml = new PlayerABStatsXml();
				vaultXml = new XPackConverter<PlayerVault>("Vault");
				miscXml = new XPackConverter<PlayerMisc>("Misc");
			}

			public override int Version { get { return 2; } }

			/// <summary>
			/// Reads one Player block, many optional subsystem blocks and any number of City
			/// elements. Every subsystem missing from the file gets a fresh default object tied to
			/// the player.
			/// </summary>
			public override PlayerSave ToObject(XElement root)
			{
				if (root == null)
				{
					return null;
				}

				PlayerSave save = new PlayerSave(null);
				// The tutorial is read first because the city loop below asks it whether the
				// primary tutorial is still running.
				save.Tutorial = PlayerTutorialXml.Default.ToFirstObject(root);

				XElement xmlPlayer = root.Element("Player");

				//Player Profile

				Player player = save.player = new Player();
				player.SetPlayerID((int?)xmlPlayer.Attribute(xID) ?? 0);
				player.XP = (int?)xmlPlayer.Attribute(xXP) ?? 0;
				player.Level = (int?)xmlPlayer.Attribute(xLevel) ?? 1;
				player.Money = (int?)xmlPlayer.Attribute(xMoney) ?? 0;
				player.Coins = (int?)xmlPlayer.Attribute(xCoins) ?? 0;
				// OfflineID stays null when the attribute is absent, and creationTime falls back
				// to 0.
				player.OfflineID = (string)xmlPlayer.Attribute(xOfflineID);
				player.creationTime = (long?)xmlPlayer.Attribute(xCreationTime) ?? 0;

				// The player is created before these lines because each fallback object is built
				// around it.
				save.profile = playerProfileXml.ToFirstObject(root) ?? new PlayerProfile(player);
				save.PlayerIntroEntity = playerIntroXml.ToFirstObject(root) ?? new PlayerIntroEntity();
				save.PlayerStaff = staffXml.ToFirstObject(root) ?? new PlayerStaff(player);


				//Inventory
				PlayerInventory inventory = save.Inventory = new PlayerInventory(null);
				// Fills the inventory's storage list from the "Inventory" elements under the root.
				storageXml.ToObjects(root, inventory.storages);

				// The flat entity counts from "Storage" are applied after the storages are loaded,
				// through the inventory's indexer.
				XElement xmlStorage = root.Element(storageXName);
				if (xmlStorage != null)
				{
					foreach (var element in entityXml.ToObjects(xmlStorage))
					{
						save.Inventory[element.entity] = element.count;
					}
				}

				save.Quests = playerQuestLogXml.ToFirstObject(root) ?? new PlayerQuestLog(player);
				save.achievements = achievementsXml.ToFirstObject(root);

				save.Trades = playerTradesXml.ToFirstObject(root) ?? new Brineria.Game.Trades.PlayerTrades(player);
				save.Chests = playerChestsXml.ToFirstObject(root) ?? new PlayerChests(player);
				save.Collections = playerCollectionsXml.ToFirstObject(root) ?? new PlayerCollections(player);
				save.Traders = playerTradersXml.ToFirstObject(root) ?? new PlayerTraders(player);
				save.Challenges = playerChallengesXml.ToFirstObject(root) ?? new PlayerChallenges(player);
				save.Offers = playerOffersXml.ToFirstObject(root) ?? new PlayerOffers(player);
				save.Discounts = playerDiscounts.ToFirstObject(root) ?? new PlayerDiscounts(player);
				save.ABStats = playerABStatsXml.ToFirstObject(root) ?? new PlayerABStats(player);


				//Template: Fill Commerce Properties

				var xmlCommerce = root.Element(commerceXName);
				if (xmlCommerce != null)
				{
					var xmlTemplates = xmlCommerce.Element(contractsXName);
					if (xmlTemplates != null)
					{
						// The list is only replaced when both Commerce and Contracts exist. An
						// empty result becomes an empty list with capacity 0.
						save.ExternalContracts = playerContractXml.ToObjectList(xmlTemplates) ?? new System.Collections.Generic.List<PlayerContract>(capacity: 0);
					}
				}

				//Select active city scene

				var xmlCities = root.Elements(cityXName);
				// The explicit bool cast accepts the "1" and "0" that ToXml writes, so active="1"
				// matches. If no city is marked active, the first City element is used.
				var xmlActive = System.Linq.Enumerable.FirstOrDefault(xmlCities, it =>  ((bool?)it.Attribute(xActive) == true));
				if (xmlActive == null)
				{
					xmlActive = System.Linq.Enumerable.FirstOrDefault(xmlCities);
				}

				// Each City element becomes its own PlayerCity and is registered with the player's
				// country in file order.
				foreach (var xmlCity in xmlCities)
				{
					if (xmlCity == null) continue;
					
					// PLAYER CITY

					var xmlScene = xmlCity.Element(sceneXName);

					var cityEntity = new PlayerCityEntity();
					if (xmlScene != null)
					{
						// SceneName is only assigned when a Scene element exists. A Scene without
						// a name attribute gets the default level.
						cityEntity.SceneName = (string)xmlScene.Attribute(sceneLevelXName) ?? (string)GameLevels.Default;
					}

					var cityUnlocked = (bool?)xmlCity.Attribute(xUnlocked);

					// Only an explicit false locks a city, so older files without the attribute
					// load every city as unlocked.
					if (cityUnlocked == null || cityUnlocked == true)
					{
						cityEntity.Unlocked = true;
					}
					else
					{
						cityEntity.Unlocked = false;
					}

					var city = new PlayerCity(player, cityEntity);
					// Both clocks fall back to 12 when absent.
					city.LocalTime = (float?)xmlCity.Attribute(xLocalTime) ?? 12f;
					city.VisitLocalTime = (float?)xmlCity.Attribute(xVisitTime) ?? 12f;
					// The timestamp is stored as seconds; for example, 90.5 becomes a 1 minute
					// 30.5 second TimeSpan, and a missing value gives zero.
					city.timestamp = System.TimeSpan.FromSeconds((double)((float?)xmlCity.Attribute(xTimestamp) ?? 0f));
					city.Population = (int?)xmlCity.Attribute(xPopulation) ?? 0;
					{
						// The map layout depends on the converter's Version, which is why V3 and
						// V4 differ from V2 here even though they share this method. An unknown
						// version falls back to the default config.
						var mapConfig = MapConfigStorage.ByVesion(Version);
						if (mapConfig == null)
						{
							mapConfig = MapConfigStorage.Default();
						}

						var mapEntity = mapConfig.GetMapEntity(cityEntity.SceneName);
						city.InitializeMaps(cityEntity.SceneName, mapEntity);
					}
					//Constructions
					var xmlConstructions = xmlCity.Element(constructionsXName);
					foreach (var bld in playerBuildingXml.ToObjects(xmlConstructions))
					{
						city.AddBuilding(bld);
					}

					//Roads
					var xmlRoads = xmlCity.Element(roadsXName);
					foreach (var road in roadXml.ToObjects(xmlRoads))
					{
						city.Entity.AddRoad(road);
					}

					//Territories
					var xmlTerritories = xmlCity.Element(TerritoriesXName);
					if (xmlTerritories != null)
					{
						// ids is a ';'-separated list of integers. For example, "3;7" adds
						// territories 3 and 7, and a missing attribute splits an empty string.
						XmlFormat.Split<int>((string)xmlTerritories.Attribute(xIDS) ?? string.Empty, ';', int.TryParse, it => city.territories.Add(it));
					}

					// A missing era attribute gives era 0.
					city.Entity.SetEra((int?)xmlCity.Attribute(EraXName) ?? 0);
					city.Camera = cameraPresetXml.ToFirstObject(xmlCity);

					player.country.RegisterCity(city);

					// While the primary tutorial runs, the city chosen as xmlActive is made
					// active. Any city on the default scene is also made active through the else
					// branch.
					if (save.Tutorial.IsPrimaryTutorial() && xmlCity == xmlActive)
					{
						//Always set to active city when playing PT
						player.SetActiveCity(city);
					}
					else if (city.Entity.SceneName == (string)GameLevels.Default)
					{
						//Always set default scene as active if PT is complete
						player.SetActiveCity(city);
					}

					city.playerJobs = PlayerJobXml.Default.ToDynamicArray(xmlCity) ?? new DynamicArray<Jobs.PlayerJob>();
					// Each loaded job is given a back-reference to its city, looping up to size
					// rather than over the whole backing array.
					for (int i = 0; i < city.playerJobs.size; i++)
					{
						Game.Jobs.PlayerJob job = city.playerJobs.array[i];
						job.city = city;
					}
					// Job schedules are read from the same City element and default to an empty
					// array.
					city.jobSchedule = PlayerJobTimeXml.Default.ToDynamicArray(xmlCity) ?? new DynamicArray<Game.Jobs.PlayerJobTime>();
				}

				//Flows
				var xmlFlow = root.Element(flowsXName);
				if (xmlFlow != null)
				{
					save.FlowEntity = flowXml.ToFirstObject(xmlFlow);
				}


				var stats = statisticsPackXml.ToFirstObject(root);
				if (stats != null)
				{
					// All statistics are written, and on load they are copied into the persistent scope.
					BRARIMEX.Serialization.PackUtils.CopyTo(stats, save.player.stats.Persistent(true));
				}
				
				//Player Vault
				save.vault = vaultXml.ToFirstObject(root);

				//Player Misc
				save.misc = miscXml.ToFirstObject(root);

				save.contracts = contractsSaveXml.ToFirstObject(root);

				return save;
			}

			/// <summary>
			/// Writes the V2 layout. XElement.Add ignores null content, so a sub-converter that
			/// returns null for a missing part simply leaves no element.
			/// </summary>
			public override XElement ToXml(PlayerSave value)
			{
				if (value.player == null)
				{
					return null;
				}
				// XName comes from the constructor chain ("ROOT" for RecentVersion);
				// PlayerSaveXml.ToXml renames it afterwards.
				XElement xml = new XElement(XName);

				xml.Add(PlayerTutorialXml.Default.ToXml(value.Tutorial));

				Player player = value.player;
				XElement playerXml = new XElement((XName)"Player");
				{
					playerXml.Add(new XAttribute(xID, player.ID));
					playerXml.Add(new XAttribute(xOfflineID, player.OfflineID));
					playerXml.Add(new XAttribute(xXP, player.XP));
					playerXml.Add(new XAttribute(xLevel, player.Level));
					playerXml.Add(new XAttribute(xMoney, player.Money));
					playerXml.Add(new XAttribute(xCoins, player.Coins));
					playerXml.Add(new XAttribute(xCreationTime, player.creationTime));
				}
				xml.Add(playerXml);
				xml.Add(playerProfileXml.ToXml(value.profile));
				xml.Add(playerIntroXml.ToXml(value.PlayerIntroEntity));

				//Storage & Inventory
				if (value.Inventory != null)
				{
					// Each storage is written twice: once whole under its own "Inventory" element,
					// and once as flat entity counts in the shared "Storage" element.
					var xmlStorages = value.Inventory.storages;

					XElement inventoryXml = new XElement(storageXName);
					xml.Add(inventoryXml);

					for (int i = 0; i < xmlStorages.size; i++)
					{
						var storage = xmlStorages.array[i];

						xml.Add(storageXml.ToXml(storage));

						//Single-level inventory storage
						var enumerator = storage.GetEnumerator();
						while (enumerator.MoveNext())
						{
							// Entities with a count of zero or less are left out of the flat list.
							if (enumerator.count > 0)
							{
								inventoryXml.Add(entityXml.ToXml(new GameEntityCount(enumerator.entity, enumerator.count)));
							}
						}
					}
				}

				xml.Add(staffXml.ToXml(value.PlayerStaff));

				//Commerce
				XElement commerceXml = new XElement(commerceXName);
				// Commerce is always written, even when it ends up empty.
				xml.Add(commerceXml);

				if (value.ExternalContracts != null && value.ExternalContracts.Count > 0)
				{
					//Do not create contracts list if there is nothing to serialize.
					XElement templatesXml = new XElement(contractsXName);
					commerceXml.Add(templatesXml);

					playerContractXml.SerializeTo(templatesXml, value.ExternalContracts);
				}

				xml.Add(playerQuestLogXml.ToXml(value.Quests));
				xml.Add(achievementsXml.ToXml(value.achievements));
				xml.Add(playerTradesXml.ToXml(value.Trades));
				xml.Add(playerChestsXml.ToXml(value.Chests));
				xml.Add(playerCollectionsXml.ToXml(value.Collections));
				xml.Add(playerTradersXml.ToXml(value.Traders));
				xml.Add(playerChallengesXml.ToXml(value.Challenges));
				xml.Add(playerOffersXml.ToXml(value.Offers));
				xml.Add(playerDiscounts.ToXml(value.Discounts));

				// Cities are written in the country's dictionary order. The reader picks the
				// active one by its active attribute, not by position.
				foreach (var entry in player.country.Cities)
				{
					PlayerCity city = entry.Value;

					if (player.City == city)
					{
						//Update FOR ACTIVE CIT ONLY timestamp in order to populate city on next visit depending on time spent here
						city.timestamp = GameTime.UnixTime();
					}

					// active is written as 1 or 0, which the reader's bool cast accepts.
					XElement cityXml = new XElement(cityXName,
						new XAttribute(xLocalTime, city.LocalTime),
						new XAttribute(xVisitTime, city.LocalTime),
						new XAttribute(xTimestamp, city.timestamp.TotalSeconds),
						new XAttribute(xActive, city == player.City ? 1 : 0),
						new XAttribute(xPopulation, city.Population));

					bool safeUnlocked = false;
					if (city.Entity.Unlocked == false && city.Entity.SceneName == GameLevels.Default.name)
					{
						//Avoid unknown cases when city is not active but is the only one
						safeUnlocked = true;
					}
					else
					{
						safeUnlocked = city.Entity.Unlocked;
					}
					cityXml.Add(new XAttribute(xUnlocked, safeUnlocked));

					xml.Add(cityXml);

					//Territories
					XmlFormat.Joiner territoryJoiner = new XmlFormat.Joiner(";");
					// Territories are joined with ';', matching the reader's split; territories 3
					// and 7 give "3;7".
					foreach (var territory in city.territories)
					{
						territoryJoiner.Write(territory.ToString());
					}
					XElement xmlTerritories = new XElement(TerritoriesXName,
						new XAttribute(xIDS, territoryJoiner.Flush()));

					cityXml.Add(xmlTerritories);


					cityXml.Add(cameraPresetXml.ToXml(city.Camera));
					cityXml.Add(new XAttribute(EraXName, city.Entity.Era));

					XElement sceneXml = new XElement(sceneXName);
					cityXml.Add(sceneXml);

					sceneXml.Add(new XAttribute(sceneLevelXName, city.Entity.SceneName));

					//Save constructions
					XElement xmlBuildings = new XElement(constructionsXName);
					cityXml.Add(xmlBuildings);

					// Regular, predefined and intent buildings are gathered into one pooled list,
					// so all three load back through the single Constructions list.
					var buildings = BRARIMEX.Collections.ListPool<PlayerBuilding>.Lazy.Get();
					buildings.AddRange(city.Entity.GetBuildings());
					buildings.AddRange(city.Entity.GetPredefinedBuildings());
					buildings.AddRange(city.Entity.GetIntentBuildings());
					playerBuildingXml.SerializeTo(xmlBuildings, buildings);
					// The list goes back to the pool only after serialization has finished with
					// it, and it must not be used after this line.
					BRARIMEX.Collections.ListPool<PlayerBuilding>.Lazy.Return(buildings);

					//Save roads
					XElement xmlRoads = new XElement(roadsXName);
					cityXml.Add(xmlRoads);
					var roads = BRARIMEX.Collections.ListPool<RoadEntity>.Lazy.Get();
					roads.AddRange(city.Entity.GetRoads());
					roadXml.SerializeTo(xmlRoads, roads);
					BRARIMEX.Collections.ListPool<RoadEntity>.Lazy.Return(roads);

					//Jobs
					PlayerJobXml.Default.SerializeTo(cityXml, city.playerJobs);
					// Jobs and schedules are written straight into the City element, where the
					// reader's ToDynamicArray(xmlCity) looks for them.
					PlayerJobTimeXml.Default.SerializeTo(cityXml, city.jobSchedule);
				}

				//Save flow
				XElement flowsXml = new XElement(flowsXName);
				xml.Add(flowsXml);
				// Flows is always written, but it holds a child only when a flow entity exists.
				// The reader's ToFirstObject then finds nothing in an empty Flows.
				if (value.FlowEntity != null)
				{
					flowsXml.Add(flowXml.ToXml(value.FlowEntity));
				}


				//Statistics & A/B data
				var statistics = player.stats;
				if (statistics != null)
				{
					// The writer passes false and the reader passes true when asking for the
					// persistent scope.
					var pack = statistics.Persistent(false);
					xml.Add(statisticsPackXml.ToXml(pack));
				}
				xml.Add(playerABStatsXml.ToXml(value.ABStats));

				//Player Vault
				var vaultXml = this.vaultXml.ToXml(value.vault);
				// Vault and Misc are only appended when their converters return an element.
				if (vaultXml != null)
				{
					xml.Add(vaultXml);
				}

				var miscXml = this.miscXml.ToXml(value.misc);
				if (miscXml != null)
				{
					xml.Add(miscXml);
				}

				if (value.contracts != null)
				{
					xml.Add(contractsSaveXml.ToXml(value.contracts));
				}

				return xml;
			}
		}

		/// <summary>
		/// Save version 3.
		/// </summary>
		public class V3 : V2
		{
			/// <summary>
			/// Calls V2's parameterless constructor implicitly, so V3 gets the same element names
			/// and sub-converters as V2.
			/// </summary>
			public V3()
			{
			}

			/// <summary>
			/// Besides tagging the file, this number selects the map config in the inherited
			/// ToObject.
			/// </summary>
			public override int Version { get { return 3; } }
		}

		/// <summary>
		/// Save version 4.
		/// </summary>
		public class V4 : V3
		{
			public V4()
			{
			}

			/// <summary>
			/// The highest version DoToObject accepts, and the number RecentVersion writes.
			/// </summary>
			public override int Version { get { return 4; } }
		}

		/// <summary>
		/// Converter that will always save game as most recent version.
		/// </summary>
		public class RecentVersion : V4
		{
			/// <summary>
			/// Shared instance; PlayerSaveXml.ToXml builds its own RecentVersion on each call
			/// instead of using this one.
			/// </summary>
			public static readonly RecentVersion Default = new RecentVersion();
		}

		public abstract class FileVersion : XConverter<PlayerSave>
		{
			/// <summary>
			/// Each version converter reports its own number. V1 passes it into PlayerSave, V2 uses
			/// it to pick a map config, and PlayerSaveXml stamps it when saving.
			/// </summary>
			public abstract int Version { get; }

			protected FileVersion(System.Xml.Linq.XName name) : base(name) { }
		}
	}
}
