namespace Brineria.Game.Jobs
{
	/// <summary>
	/// One entry of the craft pop-up's inventory panel; the view model clears the list when no
	/// construction is selected.
	/// </summary>
	public class CraftContextInventoryData
	{
	}
}
