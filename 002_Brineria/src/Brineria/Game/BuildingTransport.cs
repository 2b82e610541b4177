/*
 * Player-owned transport record for a creature, with a trader ID and a city building found lazily
 * from playerBuildingID through its PlayerStaff.
 */
namespace Brineria.Game
{
    public class BuildingTransport : IHaveID, IHaveName
    {
        public int playerBuildingID;

        private PlayerBuilding _playerBuilding;

        public BuildingTransport()
        {
        }

        public int ID { get; set; }

        public string Name { get; set; }

        public int CreatureID { get; set; }

        public int TraderID { get; set; }

        public PlayerBuilding PlayerBuilding
        {
            // Needs PlayerStaff set first; a found building is cached, a null result is looked up
            // again on each read.
            get { return _playerBuilding ?? (_playerBuilding = PlayerStaff.Player.City.Entity.GetConstructionByID(playerBuildingID)); }
        }

        public PlayerStaff PlayerStaff { get; set; }

		public bool SpawnInCity(int id)
		{
			return id == 1;
		}
    }
}
