/*
 * Holds the game's shared definition data in one static registry: keyed repositories (by ID,
 * sometimes with a second key such as name or scene), config singletons and a lookup of tables by
 * entity type code. The static constructor creates the property-backed repositories, seeds Workers
 * and LocalNotifications with built-in entries, and then builds tablesByType, which maps
 * GameEntity codes to ITable<int> views. Other content arrives from outside through repository
 * Save calls and the Load* methods, which deserialize XML into the existing singletons. Query
 * helpers scan repositories with tag and type filters to pick out professions, team members, the
 * current challenge and the discovery-flow achievement. GetRepository and GetEntity give generic
 * access by type code through tablesByType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Project.Game.Entity;
using CityBuilder.Buildings.Wrappers;
using Brineria.Data;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.Config;
using Brineria.Game.Jobs;
using Brineria.Game.LocalNotifications;
using static Brineria.Game.Trades.ChallengeTools;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using BRARIMEX.Data.Runtime;
using UnityEngine;

namespace Brineria.Game
{
/// <summary>
/// Every member is static, so each repository is one process-wide instance shared by all callers.
/// The static constructor runs before any member is first used, so the tables it fills are ready by
/// the time anything reads them.
/// </summary>
public static class GameData
{
    /// <summary>
    /// Maps a GameEntity type code to a table view of the matching repository. It is built once in
    /// the static constructor and only read afterwards, by GetRepository and GetEntity.
    /// </summary>
    private static readonly Dictionary<int, ITable<int>> tablesByType;

    public readonly static DynamicConfig DynamicConfig = new DynamicConfig();

    /// <summary>
    /// This is a separate table instance from OtherPayments, even though both hold
    /// PaymentBountyEntity, so an entry saved into one is not visible through the other.
    /// </summary>
    public readonly static MemoryTable32<PaymentBountyEntity> BankIAPs = new MemoryTable32<PaymentBountyEntity>();

    /// <summary>
    /// Builds two DiscountEntity records from literal values and saves them into Discounts under
    /// IDs 1 and 2. Discounts is assigned in the static constructor, so it already exists by the
    /// time this method can run.
    /// </summary>
    public static void MockDiscounts()
    {
        // There are two windows. The first starts now and ends one day from now; the second starts
        // one hour from now and has the same end. Each bound comes from its own
        // GameTime.UnixTime() call. Both discounts below reference this same array instance.
        DynamicArray<DiscountDateEntity> schedule = new DynamicArray<DiscountDateEntity>
            {
                new DiscountDateEntity { endDate = GameTime.UnixTime() + TimeSpan.FromDays(1), startDate = GameTime.UnixTime()},
                new DiscountDateEntity { endDate = GameTime.UnixTime() + TimeSpan.FromDays(1), startDate = GameTime.UnixTime() + TimeSpan.FromHours(1)}
            };
        var discountEntity = new DiscountEntity
        {
            ID = 1,
            type = DiscountType.Coins,
            bonus = 100,
            bonusText = "+100%",
            description = "double reward",
            maxCount = 3,
            scheduler = schedule,
            icon = AssetUri.Parse("icons/coin-discount/gem_sale_x2")
        };
        // Only the first discount gets include/exclude tag sets. It includes DOUBLE and excludes
        // DEFAULT and HALF. The second discount keeps whatever tag fields DiscountEntity has by
        // default.
        discountEntity.includeTags = new ObjectWithTags();
        discountEntity.includeTags.AddRange(new[] { "DOUBLE" });
        discountEntity.excludeTags = new ObjectWithTags();
        discountEntity.excludeTags.AddRange(new[] { "DEFAULT", "HALF" });
        Discounts.Save(discountEntity);

        // A negative bonus paired with the "-50%" text, compared with +100 and "+100%" above. Both
        // discounts allow a maxCount of 3.
        var discountEntity2 = new DiscountEntity
        {
            ID = 2,
            type = DiscountType.FactorySlots,
            bonus = -50,
            bonusText = "-50%",
            description = "half price",
            maxCount = 3,
            scheduler = schedule,
            icon = AssetUri.Parse("icons/coin-discount/gem_sale_50pc")
        };
        Discounts.Save(discountEntity2);       
    }

    /// <summary>
    /// Passes straight through to the static Language.Lang, so setting it here changes the language
    /// for every reader of Language.Lang.
    /// </summary>
    public static Language Language
    {
        get { return Language.Lang; }
        set { Language.Lang = value; }
    }

    public static readonly GameSettingsEntity Settings = new GameSettingsEntity();

    /// <summary>
    /// Two-key repositories index each entity by ID and by a second selector, here the Name.
    /// GetBuildingSpawnVehicleCategory reads Buildings through the second key with GetByKey2.
    /// </summary>
    public static readonly RuntimeKeyRepository<int, string, ItemEntity> Items = new RuntimeKeyRepository<int, string, ItemEntity>.Anonymous(x => x.ID, x => x.Name);
    public static readonly RuntimeKeyRepository<int, string, BuildingEntity> Buildings = new RuntimeKeyRepository<int, string, BuildingEntity>.Anonymous(x => x.ID, x => x.Name);
    public static readonly RuntimeKeyRepository<int, ItemCollectionEntity> Collections = new RuntimeKeyRepository<int, ItemCollectionEntity>.Anonymous(x => x.ID);
    public static readonly RuntimeKeyRepository<int, BuildSettingsEntity> BuildingSettings = new RuntimeKeyRepository<int, BuildSettingsEntity>.Anonymous(x => x.ID);
    public static readonly MemoryTable32<PaymentBountyEntity> OtherPayments = new MemoryTable32<PaymentBountyEntity>();
    public static readonly RuntimeKeyRepository<int, ContractEntity> Contracts = new RuntimeKeyRepository<int, ContractEntity>.Anonymous(x => x.ID);
    public static readonly RuntimeKeyRepository<int, IQuestEntity> Quests = new RuntimeKeyRepository<int, IQuestEntity>.Anonymous(x => x.ID);
    /// <summary>
    /// Cities uses SceneName as its second key, so a city can be found from the scene it loads.
    /// </summary>
    public static readonly RuntimeKeyRepository<int, string, CityMapEntity> Cities = new RuntimeKeyRepository<int, string, CityMapEntity>.Anonymous(x => x.ID, x => x.SceneName);

    /// <summary>
    /// Unlike its neighbours, this field is not readonly. tablesByType captures the Tools instance
    /// present when the static constructor runs, so assigning a new repository here later does not
    /// change what GetRepository(GameEntity.TOOL) returns.
    /// </summary>
    public static RuntimeKeyRepository<int, ToolEntity> Tools = new RuntimeKeyRepository<int, ToolEntity>.Anonymous(x => x.ID);

    public static readonly RuntimeKeyRepository<string, BuildingDecorSet> BuildingDecorSets = new RuntimeKeyRepository<string, BuildingDecorSet>.Anonymous(x => x.Name);
    public static readonly RuntimeKeyRepository<int, BuildingModuleEntity> BuildingModules = new RuntimeKeyRepository<int, BuildingModuleEntity>.Anonymous(x => x.ID);
    public static readonly RuntimeKeyRepository<string, WaypointGroupEntity> InteractionWaypoints = new RuntimeKeyRepository<string, WaypointGroupEntity>.Anonymous(x => x.name);
    public static readonly RuntimeKeyRepository<string, ConstructionSiteEntity> ConstructionSiteEntities = new RuntimeKeyRepository<string, ConstructionSiteEntity>.Anonymous(x => x.path);
    public static readonly RuntimeKeyRepository<int, DecorEntity> Decors = new RuntimeKeyRepository<int, DecorEntity>.Anonymous(x => x.ID);
    public static readonly RuntimeKeyRepository<int, string, EffectEntity> Effects = new RuntimeKeyRepository<int, string, EffectEntity>.Anonymous(x => x.ID, x => x.Name);
    public static readonly RuntimeKeyRepository<string, EffectEventEntity> EffectEvents = new RuntimeKeyRepository<string, EffectEventEntity>.Anonymous(x => x.EventType);
    public static readonly RuntimeKeyRepository<int, WorkerEntity> Workers = new RuntimeKeyRepository<int, WorkerEntity>.Anonymous(x => x.ID);
    public static readonly CameraSettings CameraSettings = new CameraSettings();
    public static readonly PeopleItemsEntity PeopleItems = new PeopleItemsEntity();
    public static readonly PeopleIconsEntity PeopleIcons = new PeopleIconsEntity();
    public static readonly RuntimeKeyRepository<int, MetaEntity> Metas = new RuntimeKeyRepository<int, MetaEntity>.Anonymous(x => x.ID);

    /// <summary>
    /// Here the second key is an int field (type, itemId, profID, level) rather than a name, so
    /// these can be looked up by that attribute as well as by ID.
    /// </summary>
    public static readonly RuntimeKeyRepository<int, int, StorageConfigEntity> StorageConfig = new RuntimeKeyRepository<int, int, StorageConfigEntity>.Anonymous(x => x.ID, x => x.type);
    public static readonly RuntimeKeyRepository<int, int, ChestEntity> Chests = new RuntimeKeyRepository<int, int, ChestEntity>.Anonymous(x => x.ID, x => x.itemId);
    public static readonly RuntimeKeyRepository<int, int, TraderEntity> Traders = new RuntimeKeyRepository<int, int, TraderEntity>.Anonymous(x => x.ID, x => x.profID);
    public static readonly RuntimeKeyRepository<int, DialogEntity> Dialogs = new RuntimeKeyRepository<int, DialogEntity>.Anonymous(x => x.ID);
    
    /// <summary>
    /// None of these config properties has an initializer in this class, so each stays null until
    /// something assigns it.
    /// </summary>
    public static ChestsConfig ChestsConfig { get; set; }
    public static VillageTradesConfig VillageTradesConfig { get; set; }
    public static WorldTradesConfig WorldTradesConfig { get; set; }
    public static VisitTraderConfig VisitTradersConfig { get; set; }
    public static WildLifeConfig WildLifeConfig { get; set; }

    public static readonly VehicleConfig VehicleConfig = new VehicleConfig();

    public static readonly RuntimeKeyRepository<int, OutfitTextureEntity> OutfitTextureEntities = new RuntimeKeyRepository<int, OutfitTextureEntity>.Anonymous(x => x.ID);
    public static readonly RuntimeKeyRepository<int, OutfitEntity> OutfitEntities = new RuntimeKeyRepository<int, OutfitEntity>.Anonymous(x => x.ID);
    public static readonly RuntimeKeyRepository<int, CreatureEntity> CreatureEntities = new RuntimeKeyRepository<int, CreatureEntity>.Anonymous(x => x.ID);
    public static readonly RuntimeKeyRepository<int, ModulePointEntity> ModulePointEntities = new RuntimeKeyRepository<int, ModulePointEntity>.Anonymous(x => x.ID);
    public static readonly RuntimeKeyRepository<int, InteractionEntity> Interactions = new RuntimeKeyRepository<int, InteractionEntity>.Anonymous(x => x.ID);
    public static readonly RuntimeKeyRepository<int, JobEntity> Jobs = new RuntimeKeyRepository<int, JobEntity>.Anonymous(x => x.ID);
    public static readonly RuntimeKeyRepository<int, EraEntity> Eras = new RuntimeKeyRepository<int, EraEntity>.Anonymous(x => x.ID);
    /// <summary>
    /// Pets, Achievements, Generics and Buffs have no initializer. They are assigned inside the
    /// tablesByType initializer in the static constructor, so the public field and the registered
    /// table are the same instance.
    /// </summary>
    public static readonly MemoryTable32<PetEntity> Pets;
    public static readonly RuntimeKeyRepository<int, ItemConfigEntity> ItemsConfig = new RuntimeKeyRepository<int, ItemConfigEntity>.Anonymous(x => x.ID);
    public static readonly RuntimeKeyRepository<int, int, LevelUpConfigEntity> LevelUpConfig = new RuntimeKeyRepository<int, int, LevelUpConfigEntity>.Anonymous(x => x.ID, x => x.level);
    /// <summary>
    /// Offers, Challenges, LocalNotifications, Flows and Discounts are auto-properties whose values
    /// are created in the static constructor, before UpdateLocalNotifications uses
    /// LocalNotifications.
    /// </summary>
    public static RuntimeKeyRepository<int, OfferEntity> Offers { get; set; }
    public static RuntimeKeyRepository<int, ChallengeConfig> Challenges { get; set; }
    public static readonly MemoryTable32<AchievementEntity> Achievements;
    public static readonly MemoryTable32<GenericEntity> Generics;
    public static readonly MemoryTable32<BuffEntity> Buffs;
    public static RuntimeKeyRepository<string, LocalNotificationEntity> LocalNotifications { get; set; }
    /// <summary>
    /// Route lookups by name ignore case, so "Main" and "main" resolve to the same section.
    /// </summary>
    public static readonly MemoryTableByName<RouteSection> Routes = new MemoryTableByName<RouteSection>(TextKeyEqualityType.CaseInsensitive);
    public static RuntimeKeyRepository<int, FlowEntity> Flows { get; set; }
    public static RuntimeKeyRepository<int, DiscountEntity> Discounts { get; set; }

    /// <summary>
    /// Converts the given quests into achievement objects in a pooled buffer and saves them into
    /// Achievements. The using block disposes the buffer when the method exits.
    /// </summary>
    public static void UpdateAchievements(IList<IQuestEntity> quests)
    {
        using (DynamicArray<object> achievements = DynamicArray<object>.Lazy.Get())
        {
            quests.ToAchievements(achievements);
            for (int i = 0; i < achievements.size; i++)
                Achievements.SaveManyObjects(achievements);
        }
    }

    /// <summary>
    /// Clears Workers and then refills it with five generated entries (IDs 1 to 5), so calling it
    /// again rebuilds the same set instead of adding more.
    /// </summary>
    private static void UpdateWorkers()
    {
        const int totalWorkers = 5;
        Workers.Clear();
        for (int i = 0; i < totalWorkers; i++)
        {
            Workers.Save(CreateWorkerEntity(i));
        }
    }

    /// <summary>
    /// Worker IDs are one-based while the index is zero-based: index 0 becomes worker 1. The price
    /// is taken from the index and the icon paths from the ID.
    /// </summary>
    private static WorkerEntity CreateWorkerEntity(int index)
    {
        var workerID = index + 1;
        return new WorkerEntity
        {
            ID = workerID,
            CoinsPrice = CalculateWorkerPrice(index),
            FaceIcon = GetWorkerFaceIconPath(workerID),
            WindowIcon = GetWorkerWindowIconPath(workerID)
        };
    }

    /// <summary>
    /// Starts at 5 and doubles once per index step: 0→5, 1→10, 2→20, 3→40, 4→80. A negative index
    /// gives 0.
    /// </summary>
    private static int CalculateWorkerPrice(int index)
    {
        if (index < 0)
            return 0;
        int price = 5;
        for (int i = 0; i < index; i++)
        {
            price *= 2;
        }
        return price;
    }

    /// <summary>
    /// The {0:00} format pads the ID to two digits, so ID 1 gives "uGUI/workers/worker_01_icon" and
    /// ID 12 gives "worker_12_icon".
    /// </summary>
    private static string GetWorkerFaceIconPath(int workerID)
    {
        return string.Format("uGUI/workers/worker_{0:00}_icon", workerID);
    }

    /// <summary>
    /// Uses the same two-digit scheme as the face icon but with a "_circle" suffix, for example
    /// "uGUI/workers/worker_03_circle".
    /// </summary>
    private static string GetWorkerWindowIconPath(int workerID)
    {
        return string.Format("uGUI/workers/worker_{0:00}_circle", workerID);
    }

    /// <summary>
    /// Registers the built-in notification definitions, keyed by Name, because LocalNotifications
    /// uses Name as its key. Each entry has a priority and a type. Priorities here range from 0 to
    /// 30, and several names share a type, such as Crop, Craft, Chest, Event and Discount. This
    /// must run after LocalNotifications is assigned in the static constructor.
    /// </summary>
    private static void UpdateLocalNotifications()
    {
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Tutorial,
            Name = "PUSH_MESSAGE_COME_BACK"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 20,
            type = LocalNotificationType.General,
            Name = "PUSH_MESSAGE_RETURN_24_HOURS"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.General,
            Name = "PUSH_MESSAGE_RETURN_48_HOURS"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.General,
            Name = "PUSH_MESSAGE_RETURN_72_HOURS"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.General,
            Name = "PUSH_MESSAGE_RETURN_7_DAYS"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 20,
            type = LocalNotificationType.Crop,
            Name = "PUSH_MESSAGE_CROP_READY"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 10,
            type = LocalNotificationType.Crop,
            Name = "PUSH_MESSAGE_ALL_CROPS_READY"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 10,
            type = LocalNotificationType.Tree,
            Name = "PUSH_MESSAGE_TREES_READY"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 20,
            type = LocalNotificationType.Craft,
            Name = "PUSH_MESSAGE_CRAFT_READY"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 5,
            type = LocalNotificationType.Craft,
            Name = "PUSH_MESSAGE_ALL_CRAFTS_READY"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 10,
            type = LocalNotificationType.Building,
            Name = "PUSH_MESSAGE_CONSTRUCTION_READY"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 20,
            type = LocalNotificationType.Building,
            Name = "PUSH_MESSAGE_TRADING_CANOE_RETURNED"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 20,
            type = LocalNotificationType.Building,
            Name = "PUSH_MESSAGE_BUILDING_RESTORED"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 20,
            type = LocalNotificationType.Chest,
            Name = "PUSH_MESSAGE_DAILY_CHEST_WAITING"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Chest,
            Name = "PUSH_MESSAGE_LALOTAI_CHEST_OPENED"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Chest,
            Name = "PUSH_MESSAGE_CHESTS_AVAILABLE"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Offer,
            Name = "PUSH_MESSAGE_OFFER_REMINDER"
        });
        // At 30, this is the highest priority in the set. All other entries use 0, 5, 10 or 20.
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 30,
            type = LocalNotificationType.Collection,
            Name = "PUSH_MESSAGE_COLLECTION_CLAIMABLE"
        });
        
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 20,
            type = LocalNotificationType.Trader,
            Name = "PUSH_MESSAGE_TRADER_ARIVED"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Event,
            Name = "PUSH_MESSAGE_KAKAMORA_EVENT_STARTED"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Event,
            Name = "PUSH_MESSAGE_KAKAMORA_EVENT_REMINDER"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Event,
            Name = "PUSH_OCEANFEST_01"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Event,
            Name = "PUSH_OCEANFEST_03"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Collection,
            Name = "PUSH_MESSAGE_PLAYER_ROTATION"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 10,
            type = LocalNotificationType.Pet,
            Name = "PUSH_MESSAGE_FEED_PETS_NEW"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Discount,
            Name = "NEWS_EVENT_PLUS_X2_PUSH"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Discount,
            Name = "NEWS_EVENT_PLUS_X3_PUSH"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Discount,
            Name = "NEWS_EVENT_PLUS_50_PC_PUSH"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Discount,
            Name = "NEWS_EVENT_PLUS_40_PC_PUSH"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Discount,
            Name = "NEWS_EVENT_PLUS_30_PC_PUSH"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Discount,
            Name = "NEWS_EVENT_SLOT_SALE_PUSH"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Discount,
            Name = "NEWS_EVENT_TOOL_SALE_PUSH"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Discount,
            Name = "NEWS_EVENT_STORAGE_SALE_PUSH"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Discount,
            Name = "ADS_REMINDER"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Discount,
            Name = "ADS_BONUS_LAST_CHANCE_NOTIFICATION"
        });
        LocalNotifications.Save(new LocalNotificationEntity
        {
            priority = 0,
            type = LocalNotificationType.Discount,
            Name = "ADS_RARE_ITEM_LAST_CHANCE_NOTIFICATION"
        });
    }

    /// <summary>
    /// Order matters here. Static field initializers have already run, so Workers and the other
    /// readonly repositories exist. The property-backed repositories are created first, because
    /// UpdateLocalNotifications saves into LocalNotifications. tablesByType is built last so it can
    /// capture every repository instance.
    /// </summary>
    static GameData()
    {
        Offers = new RuntimeKeyRepository<int, OfferEntity>.Anonymous(x => x.ID);
        Challenges = new RuntimeKeyRepository<int, ChallengeConfig>.Anonymous(x => x.ID);
        LocalNotifications = new RuntimeKeyRepository<string, LocalNotificationEntity>.Anonymous(x => x.Name);
        Flows = new RuntimeKeyRepository<int, FlowEntity>.Anonymous(x => x.ID);
        Discounts = new RuntimeKeyRepository<int, DiscountEntity>.Anonymous(x => x.ID);
        UpdateWorkers();
        UpdateLocalNotifications();
        // Uses Int32Comparer.Default for the int keys. Repositories that do not already implement
        // ITable<int, T> are wrapped by AsTable. Pets, Achievements, Generics and Buffs are
        // created inline, so the same objects become both the public fields and the registered
        // tables.
        tablesByType = new Dictionary<int, ITable<int>>(Int32Comparer.Default)
        {
            { GameEntity.CONSTRUCTION, AsTable(Buildings) },
            { GameEntity.DECOR, AsTable(Decors) },
            { GameEntity.CREATURE, AsTable(CreatureEntities) },
            { GameEntity.ITEM, AsTable(Items) },
            { GameEntity.JOB, AsTable(Jobs) },
            { GameEntity.QUEST, AsTable(Quests) },
            { GameEntity.TOOL, AsTable(Tools) },
            { GameEntity.PET, Pets = new MemoryTable32<PetEntity>() },
            { GameEntity.CITY, AsTable(Cities) },
            { GameEntity.COLLECTION, AsTable(Collections) },
            { GameEntity.ACHIEVEMENT, Achievements = new MemoryTable32<AchievementEntity>() },
            { GameEntity.GENERIC, Generics = new MemoryTable32<GenericEntity>() },
            { GameEntity.BUFF, Buffs = new MemoryTable32<BuffEntity>() },
        };
    }

    /// <summary>
    /// Looks up a decor entity by its ID key in Decors.
    /// </summary>
    public static DecorEntity GetDecorEntity(int id)
    {
        return Decors.GetValue(id);
    }

    /// <summary>
    /// Scans every decor in enumeration order and returns the first whose path matches exactly
    /// (ordinal, case-sensitive ==), or null if none does.
    /// </summary>
    [Obsolete("Use GetDecorEntity(int id)")]
    public static DecorEntity GetDecorEntity(string path)
    {
        foreach (var each in Decors)
        {
            if (each.path == path)
                return each;
        }
        return null;
    }

    /// <summary>
    /// Each loader parses XML into an existing readonly singleton in place. Readers that already
    /// hold a reference to CameraSettings, PeopleItems, PeopleIcons or VehicleConfig therefore see
    /// the loaded data.
    /// </summary>
    public static void LoadCameraSettings(string xml)
    {
        CameraSettings.Deserialize(xml);
    }

    public static void LoadPeopleItems(string xml)
    {
        PeopleItems.Deserialize(xml);
    }

    public static void LoadPeopleIcons(string xml)
    {
        PeopleIcons.Deserialize(xml);
    }

    public static void LoadVehicleCategories(string xml)
    {
        VehicleConfig.LoadCategories(xml);
    }

    public static void LoadVehicles(string xml)
    {
        VehicleConfig.LoadCars(xml);
    }

    /// <summary>
    /// Gets the professions list from GetAllProfessionals into a pooled array, then searches it
    /// linearly for a matching ID. The array goes back to the pool on both the found and not-found
    /// paths.
    /// </summary>
    public static ItemEntity GetProfessionalById(int id)
    {
        // Borrowed from a pool rather than allocated, so it must be handed back with Lazy.Return
        // before the method leaves.
        DynamicArray<ItemEntity> cachedItems = DynamicArray<ItemEntity>.Lazy.Get();
        GetAllProfessionals(cachedItems);
        for (int i = 0; i < cachedItems.size; i++)
        {
            var entity = cachedItems.array[i];
            if (entity.ID == id)
            {
                // Returned before the early return so a hit does not keep the pooled buffer
                // checked out.
                DynamicArray<ItemEntity>.Lazy.Return(ref cachedItems);
                return entity;
            }
        }
        DynamicArray<ItemEntity>.Lazy.Return(ref cachedItems);
        return null;
    }

    /// <summary>
    /// Appends every matching item to the caller's buffer without clearing it. An item must be
    /// non-null, of type Profession, and carry both PROF_ITEM and MAIN_ITEM.
    /// </summary>
    public static void GetAllProfessionals(IList<ItemEntity> buffer)
    {
        IEnumerator<ItemEntity> i = Items.GetEnumerator();
            while (i.MoveNext())
            {
                var item = i.Current;
                if (item == null || item.Type != ItemType.Profession)
                    continue;
                if (!item.HasTag(GameTags.PROF_ITEM))
                    continue;
                if (!item.HasTag(GameTags.MAIN_ITEM))
                    continue;
                // The event profession with KAKAMORA_EVENT_PROF_ID is excluded even when it passes
                // all the tag checks.
                if (item.ID == GameConstants.KAKAMORA_EVENT_PROF_ID)
                    continue;
                buffer.Add(item);
            }
    } 

    /// <summary>
    /// Collections that carry PROF_ITEM are kept only if they lack WELRATRA_TEAM_ITEM and their
    /// award resolves to a Profession item tagged MAIN_ITEM. This makes the result disjoint from
    /// GetWelratraTeam.
    /// </summary>
    public static List<ItemCollectionEntity> GetProfessionals()
    {
        var professionals = Collections.FindMany(
            x =>
            {
                if (!x.HasTag(GameTags.PROF_ITEM))
                    return false;
                if (x.HasTag(GameTags.WELRATRA_TEAM_ITEM))
                    return false;
                // A collection with no Award yields a null item and is rejected by the check
                // below.
                var item = x.Award != null ? x.Award.Item.AsItem() : null;
                if (item == null || item.Type != ItemType.Profession)
                    return false;
                if (!item.HasTag(GameTags.MAIN_ITEM))
                    return false;
                return true;
            }).ToList();

        return professionals;
    }

    /// <summary>
    /// This is the counterpart of GetProfessionals: it keeps only collections tagged
    /// WELRATRA_TEAM_ITEM, with the same award checks.
    /// </summary>
    public static List<ItemCollectionEntity> GetWelratraTeam()
    {
        var collections = Collections.FindMany(
            x =>
            {
                if (!x.HasTag(GameTags.WELRATRA_TEAM_ITEM))
                    return false;
                // Uses the same award resolution as GetProfessionals; a missing Award or a
                // non-Profession item excludes the collection.
                var item = x.Award != null ? x.Award.Item.AsItem() : null;
                if (item == null || item.Type != ItemType.Profession)
                    return false;
                if (!item.HasTag(GameTags.MAIN_ITEM))
                    return false;
                return true;
            }).ToList();

        return collections;
    }

    public static int GetVehicleCategoryByName(string categoryName)
    {
        return VehicleConfig.GetCategoryByName(categoryName);
    }

    public static List<AssetUri> GetVehiclePrefabNames(int category)
    {
        return VehicleConfig.GetPrefabs(category);
    }

    /// <summary>
    /// Looks the building up by name through the Buildings second key. It returns -1 when no
    /// building has that name, otherwise the entity's SpawnCars value.
    /// </summary>
    public static int GetBuildingSpawnVehicleCategory(string buildingName)
    {
        BuildingEntity buildingEntity = Buildings.GetByKey2(buildingName);
        return buildingEntity == null ? -1 : buildingEntity.SpawnCars;
    }

    /// <summary>
    /// Linear scan of BuildingModules that skips null entries. It returns the first module whose
    /// FullPath equals the name exactly, or null.
    /// </summary>
    public static BuildingModuleEntity GetBuildingModule(string name)
    {
        IEnumerator<BuildingModuleEntity> i = BuildingModules.GetEnumerator();
            while(i.MoveNext())
            {
                var x = i.Current;
                if(x != null && x.FullPath == name)
                    return x;
            }
        return null;
    }

    /// <summary>
    /// Walks Challenges of the requested type in enumeration order. A challenge with no start date
    /// is returned at once, and so is one that started before now and has a duration above 0.
    /// Otherwise it keeps the candidate with the earliest start date. For example, with now = 100
    /// and future starts of 200 then 150, the result is the one starting at 150.
    /// </summary>
    public static ChallengeConfig GetActualChallange(ChallengeType type)
    {
        ChallengeConfig actual = null;
        TimeSpan closestDate = default(TimeSpan);
        TimeSpan now = GameTime.UnixTime();
        foreach (var each in Challenges)
        {
            if (each.type != type)
                continue;
            // The start date is nullable, and the null case is handled first, so the later reads
            // of startDate.Value only happen when a date exists.
            var startDate = Brineria.Game.Trades.ChallengeTools.Mono.ChallengeStartDate(each);
            if (startDate == null)
                return each;
            if (startDate != null && 
                startDate.Value < now &&
                Brineria.Game.Trades.ChallengeTools.Mono.ChallengeDuration(each) > 0)
                return each;
            // closestDate starts at default(TimeSpan), but the actual == null test makes the first
            // candidate win regardless. After that, only an earlier start replaces it.
            if (actual == null || closestDate > startDate.Value)
            {
                actual = each;
                closestDate = startDate.Value;
            }
        }
        return actual;
    }

    /// <summary>
    /// Returns null when no table is registered for the type code, because TryGetValue leaves the
    /// out value at its default.
    /// </summary>
    public static ITable<int> GetRepository(int entityType)
    {
        ITable<int> repository;
        tablesByType.TryGetValue(entityType, out repository);
        return repository;
    }

    /// <summary>
    /// Returns null for an unregistered type. Otherwise it forwards to the table's Find, which in
    /// RepositoryAsTable turns any lookup exception into null.
    /// </summary>
    public static object GetEntity(int type, int entityID)
    {
        ITable<int> repo;
        if (!tablesByType.TryGetValue(type, out repo)) return null;
        return repo.Find(entityID);
    }

    /// <summary>
    /// Adapts an int-keyed repository to the ITable interfaces so it can be stored in tablesByType.
    /// Every operation forwards to the wrapped repository.
    /// </summary>
    private class RepositoryAsTable<T> : ITable, ITable<int>, ITable<int, T> where T : class
    {
        public readonly IKeyRepository<int, T> repository;

        public RepositoryAsTable(IKeyRepository<int, T> repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Any exception raised by the indexer, such as one for a missing key, is swallowed and
        /// reported as null.
        /// </summary>
        object ITable<int>.Find(int key)
        {
            try
            {
                return repository[key];
            }
            catch
            {
                return null;
            }
        }

        public int Count
        {
            get { return repository.Count; }
        }

        /// <summary>
        /// Unlike Find, this does not catch exceptions, so whatever the indexer does for an unknown
        /// key reaches the caller.
        /// </summary>
        public bool Exists(int key)
        {
            return repository[key] != null;
        }

        /// <summary>
        /// Always returns 0 once repository.Save returns; the result carries no key or count.
        /// </summary>
        public int Save(T entity)
        {
            repository.Save(entity);
            return 0;
        }

        public T Find(int key)
        {
            try
            {
                return repository[key];
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Returns -1 when the indexer yields null, and 0 after deleting the entity that was found.
        /// It deletes by entity, not by key.
        /// </summary>
        public int Delete(int key)
        {
            var entity = repository[key];
            if (entity == null) return -1;
            repository.Delete(entity);
            return 0;
        }

        public void DeleteAll()
        {
            repository.Clear();
        }
    }

    /// <summary>
    /// Uses the repository directly when it already implements ITable&lt;int, T&gt;, and wraps it
    /// in RepositoryAsTable only when it does not.
    /// </summary>
    private static ITable<int, T> AsTable<T>(IKeyRepository<int, T> repository) where T : class
    {
        return repository as ITable<int, T>
               ?? new RepositoryAsTable<T>(repository);
    }

    /// <summary>
    /// Returns the first achievement, in Achievements enumeration order, that has a quest which is
    /// both an achievement quest and tagged DISCOVERY_FLOW, or null if there is none.
    /// </summary>
    public static AchievementEntity GetDiscoveryFlow()
    {
        foreach (AchievementEntity achievement in Achievements)
        {
            for (int i = 0; i < achievement.quests.size; i++)
            {
                var quest = achievement.quests.array[i];
                if (quest.IsAchievementQuest() && quest.HasTag(GameTags.DISCOVERY_FLOW))
                {
                    return achievement;
                }
            }
        }
        return null;
    }
}
}
