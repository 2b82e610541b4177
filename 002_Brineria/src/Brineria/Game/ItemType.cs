namespace Brineria.Game
{
	/// <summary>
	/// What an item entity is. Object and Product are other names the code uses for Item.
	/// </summary>
	public enum ItemType
	{
		Item = 0,
		Profession = 1,
		Object = Item,
		Product = Item
	}
}
