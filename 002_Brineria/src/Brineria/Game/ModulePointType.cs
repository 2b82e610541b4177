/*
 * Kinds of module points: waypoints, three decor variants, and pets.
 */
namespace Brineria.Game
{
	public enum ModulePointType
	{
		Waypoint,
		Decor,
		ExtraDecor,
		ContractDecor,
		Pet
	}
}
