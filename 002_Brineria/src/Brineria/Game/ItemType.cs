namespace Brineria.Game
{
	public enum ItemType
	{
		Item,
		Profession,
		Object
	}
}
