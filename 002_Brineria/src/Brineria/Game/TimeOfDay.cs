namespace Brineria.Game
{
	public enum TimeOfDay
	{
		None,
		Day,
		Night,
		Any
	}
}
