namespace Brineria.Game.Quests
{
	/// <summary>
	/// The helpers of one kind of challenge.
	/// </summary>
	public interface IChallangeTools
	{
	}
}
