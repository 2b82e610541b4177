/*
 * Integer ids for configuration sets, one named constant per set. The values run from 1 to 45 with
 * no gaps or repeats, so no constant uses 0 and 46 is the next free id. Because these are const,
 * their numbers are compiled into every assembly that uses them, so changing a value means
 * rebuilding those callers.
 */
namespace Project.Game.Configuration
{
	public static class ConfigID
	{
		public const int DECORS = 1;
		public const int BUILDINGS = 2;
		public const int BUILDING_MODULES = 3;
		public const int COLLECTIONS = 4;
		public const int DYNAMIC_CONFIG = 5;
		public const int CONTRACTS = 6;
		public const int INTERACTION_WAYPOINTS = 7;
		public const int EFFECTS = 8;
		public const int CAMERA_SETTINGS = 9;
		public const int LANGUAGE = 10;
		public const int QUESTS = 11;
		public const int ACHIEVEMENTS = 12;
		public const int PEOPLE_ITEMS = 13;
		public const int PEOPLE_ICONS = 14;
		public const int VEHICLES = 15;
		public const int VEHICLE_CATEGORIES = 16;
		public const int OUTFIT_TEXTURES = 17;
		public const int OUTFIT_ENTITIES = 18;
		public const int NPC_ENTITIES = 19;
		public const int CITIES = 20;
		public const int INTERACTIONS = 21;
		public const int JOBS = 22;
		public const int ERAS = 23;
		public const int CONSTRUCTION_SITES = 24;
		public const int TOOLS = 25;
		public const int PETS = 26;
		public const int ITEMS = 27;
		public const int LEVEL_UP = 28;
		public const int STORAGES = 29;
		public const int CHESTS = 30;
		public const int TRADERS = 31;
		public const int DIALOGS = 32;
		public const int VILLAGE_TRADES = 33;
		/// <summary>
		/// A separate id from DYNAMIC_CONFIG (5); a check against one of them never matches the
		/// other.
		/// </summary>
		public const int DYNAMIC_CONFIG_2 = 34;
		public const int OFFERS = 35;
		public const int WORLD_TRADES = 36;
		public const int ROUTES = 37;
		public const int CHALLENGES = 38;
		public const int VISIT_TRADERS = 39;
		public const int CHESTS_CONFIG = 40;
		public const int WILD_LIFE = 41;
		public const int BANK = 42;
		public const int FLOW = 43;
		public const int DISCOUNTS = 44;
		public const int BUFFS = 45;
	}
}
