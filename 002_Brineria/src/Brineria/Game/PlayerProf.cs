/*
 * Per-player record of one professional. ProfId names its item in GameData.Items, staff links back
 * to the owning PlayerStaff and through it to the Player, and AssignedPlayerBuildingId ties it to
 * a building in that player's city. Each instance starts with its own Proficiency at level 1, and
 * XP deposited through Deposit feeds that proficiency. LastOutfitEntity and SpawnInCity derive
 * appearance and spawning from game data and the quest flags. The event templates under game/prof
 * cover level-up, experience gain and items collected on level-up.
 */
using System;
using Brineria.MVCS;
using Brineria.Game.AI.Outfit.Runtime;

namespace Brineria.Game
{
    public class PlayerProf : IHaveID, IHavePlayer
    {
        protected int id;

        protected int profID; // Item ID

        protected PlayerStaff staff;

        protected ItemEntity entity;
		
		public int buildingID;
		
		public int spawnPointID;

        protected OccupationStatus occupationStatus;

        protected Proficiency proficiency;

        /// <summary>
        /// ID if building to which the professional is assigned
        /// </summary>
        public int AssignedPlayerBuildingId;

        /// <summary>
        /// A non-zero value takes precedence over the creature lookup in LastOutfitEntity.
        /// </summary>
        public int overrideOutfitEntity = 0;

        public RuntimeNpcStats ProfStats = new RuntimeNpcStats();

        static readonly IEventScope routes = EventScopeFactory.OfType(typeof(PlayerProf), "game/prof");
        public static readonly EventTemplate<PlayerProf> LEVEL_UP = (EventTemplate<PlayerProf>)routes.Require("/level-up");
        public static readonly EventTemplate<PlayerProf> GAIN_EXP = (EventTemplate<PlayerProf>)routes.Require("/gain-exp");
        public static readonly EventTemplate<PlayerProf, GameEntityCount> LEVEL_UP_COLLECT_ITEM = (EventTemplate<PlayerProf, GameEntityCount>)routes.Require("/level-up/collect/item");

        public PlayerProf(PlayerStaff staff)
        {
            this.staff = staff;
            // staff is set first, and the proficiency takes this record as its owner; both
            // constructors share this path.
            proficiency = new Proficiency(this);
            proficiency.SetLevel(1);
        }

        /// <summary>
        /// When entity is null, ProfId stays 0 and Entity later looks up item 0.
        /// </summary>
        public PlayerProf(PlayerStaff staff, ItemEntity entity) : this(staff)
        {
            this.entity = entity;
            if (entity != null)
            {
                ProfId = entity.ID;
            }
        }

		[ViewField] 
		public int ID
		{
			get { return id; }
			set { id = value; }
		}

		[ViewField] 
		public int ProfId
		{
			get { return profID; }
			set { profID = value; }
		}

        public OccupationStatus OccupationStatus
        {
            get { return occupationStatus; }
            set { occupationStatus = value; }
        }

        /// <summary>
        /// The check if you assigned the Professional to a building that matches its profession
        /// </summary>
        public bool IsQualified { get; set; }

        /// <summary>
        /// Fake variable for debugging
        /// </summary>
        public bool IsFake { get; set; }

        public PlayerBuilding AssignedPlayerBuilding
        {
            // Not cached: each read goes through Player.City.Entity, which needs staff and its
            // player. An ID of 0 or below reads as null, and assigning null stores 0.
            get { return AssignedPlayerBuildingId <= 0 ? null : Player.City.Entity.GetConstructionByID(AssignedPlayerBuildingId); }
            set { AssignedPlayerBuildingId = value != null ? value.ID : 0; }
        }

        public Player Player
        {
            get { return staff.GetPlayer(); }
        }

        public PlayerStaff Staff
        {
            get { return staff; }
            set { staff = value; }
        }

        public ItemEntity Entity
        {
            // Cached once found; a null lookup is retried on each read. PlayerStaff.GetProf skips
            // profs whose Entity stays null.
            get { return entity ?? (entity = GameData.Items.GetByID(ProfId)); }
        }

        public int LastOutfitEntity
        {
            get
            {
                if (overrideOutfitEntity != 0)
                    return overrideOutfitEntity;
                
                // Takes the first creature entity whose classifier identifierID equals ProfId; if
                // there is none, the result is 0.
                var creaturesEntity = GameData.CreatureEntities.Find(x => x.creatureClassifier.identifierID == ProfId);
                if (creaturesEntity == null)
                {
                    return 0;
                }
                return creaturesEntity.outfitEntityID;
            }
        }

        public Proficiency Proficiency
        {
            get { return proficiency; }
        }

        /// <summary>
        /// Professional is taking part in quest
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// Professional was introduced in the city during quest
        /// </summary>
        public bool Introduced { get; set; }

        /// <summary>
        /// Is true during special orders where prof should't spawn in the city
        /// </summary>
        public bool BlockSpawn { get; set; }

        public bool NeedsIntroduction
        {
            // A positive IntroducingQuestID marks a professional that a quest must introduce.
            get { return Entity != null && Entity.IntroducingQuestID > 0; }
        }


        public bool SpawnInCity(int cityID)
        {
            // Only city 1 is gated. There, NeedsIntroduction true with Introduced false gives
            // false, while any other city ID gives true. BlockSpawn is not read here.
            return cityID != 1 || !NeedsIntroduction || Introduced;
        }

        public bool CanDeposit(GameEntityCount item)
        {
            if (item.entity.Equals(GameEntity.XP))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns -1 for anything but XP, and otherwise the value from Proficiency.GiveXP. The -2
        /// branch is reached only if CanDeposit accepts an entity this method does not handle.
        /// </summary>
        public int Deposit(GameEntityCount item)
        {
            if (!CanDeposit(item))
            {
                return -1;
            }

            if (item.entity.Equals(GameEntity.XP))
            {
                return Proficiency.GiveXP(item.count);
            }
            return -2;
        }
    }
}
