namespace Brineria.Game
{
	public class EffectEventEntity
	{
		public string EventType { get; set; }

		public int EffectID { get; set; }
	}
}
