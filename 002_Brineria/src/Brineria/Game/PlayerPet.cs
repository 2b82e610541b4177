/*
 * Per-player pet record that refers to static pet data by petEntityID and to a city building and
 * spawn point by ID. PetEntity and CreatureEntity are resolved lazily and cached, the creature
 * from the pet entity, so a record built from IDs alone works once petEntityID is set. The record
 * also keeps a buff level and a Proficiency with no owner. ADDED and LEVEL_UP are event templates
 * under game/pet.
 */
using Brineria.Game.AI.Outfit.Runtime;
using Brineria.MVCS;

namespace Brineria.Game
{
    public class PlayerPet : IHaveID, IHaveName
    {
        public int petEntityID;

        public int buildingID;

        public int spawnPointID;

        protected PetEntity petEntity;
        protected CreatureEntity creatureEntity;

        /// <summary>
        /// Created with a null owner, unlike PlayerProf, which passes itself.
        /// </summary>
        protected Proficiency proficiency = new Proficiency(null);

        protected int buffLevel;

        static readonly IEventScope routes = EventScopeFactory.OfType(typeof(PlayerPet), "game/pet");
        public static readonly EventTemplate<PlayerPet> ADDED = (EventTemplate<PlayerPet>)routes.Require("/added");
        public static readonly EventTemplate<PlayerPet> LEVEL_UP = (EventTemplate<PlayerPet>)routes.Require("/level-up");

        public PlayerPet(PetEntity petEntity, PlayerStaff playerStaff)
        {
            this.petEntity = petEntity;
            PlayerStaff = playerStaff;
        }
        public PlayerPet()
        {
        }

        public Proficiency Proficiency
        {
            get { return proficiency; }
        }

        /// <summary>
        /// How many of the pet's buff levels are unlocked.
        /// </summary>
        public int GetBuffLevel()
        {
            return buffLevel;
        }

        public void SetBuffLevel(int value)
        {
            buffLevel = value;
        }

        public PlayerStaff PlayerStaff { get; set; }

        public int ID { get; set; }

        public string Name { get; set; }

        public CreatureEntity CreatureEntity
        {
            // Goes through PetEntity, so with the parameterless constructor petEntityID must be
            // set before first access; a null lookup is retried on the next read.
            get { return creatureEntity ?? (creatureEntity = NpcEntityTools.Mono.Get(PetEntity)); }
        }

        public PetEntity PetEntity
        {
            // The constructor taking a PetEntity fills this cache, so petEntityID is not consulted
            // in that case.
            get { return petEntity ?? (petEntity = GameData.Pets.Find(petEntityID)); }
        }
        
        /// <summary>
        /// The pet's building in the player's city; null when the city has no building with that ID.
        /// </summary>
        public PlayerBuilding GetBuilding(Player player)
        {
            if (player == null || player.City == null)
                return null;

            return player.City.Entity.GetConstructionByID(buildingID);
        }

        public BuffLevelEntity GetBuff()
        {
            return null;
        }
    }
}
