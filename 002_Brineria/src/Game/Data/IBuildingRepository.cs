/*
 * Building repository keyed by int, with an extra index that looks buildings up by name string.
 */
using Brineria.Data;
using Brineria.Game;


namespace Game.Data
{
	public interface IBuildingRepository : ISerializeableRepository<BuildingEntity, int>
	{
		IIndex<BuildingEntity, string> ByName { get; }
	}
}
