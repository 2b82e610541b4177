namespace Brineria.Game
{
	/// <summary>
	/// A generated quest with its rank among quests that compare equal.
	/// </summary>
	public struct QuestEntityHolder
	{
		public ContentQuestEntity questEntity;
		public int orderPriority;
	}
}
