namespace Brineria.Game
{
	/// <summary>
	/// The buff a pet gives from a pet level on.
	/// </summary>
	public class BuffLevelEntity
	{
		public int level;
		public BuffConfig buffConfig;

		public ObjectWithTags Tags { get; set; }
	}
}
