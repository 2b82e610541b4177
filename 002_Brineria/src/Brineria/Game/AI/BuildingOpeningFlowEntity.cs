namespace Brineria.Game.AI
{
	/// <summary>
	/// A saved opening flow: the unique ID of its building and the step it was at.
	/// </summary>
	public class BuildingOpeningFlowEntity
	{
		public int id;
		public BuildingOpeningFlowStatus status;
	}
}
