/*
 * Player tools: create, build, plant, harvest and destroy.
 */
namespace Brineria.Game
{
	public enum ToolType
	{
		Create,
		Build,
		Plant,
		Harvest,
		Destroy
	}
}
