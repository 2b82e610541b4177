namespace Brineria.Game.Xml
{
	/// <summary>
	/// A decor by ID and name.
	/// </summary>
	public class BuildingDecorEntity
	{
		public int ID;
		public string decorName;
	}
}
