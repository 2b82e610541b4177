namespace Brineria.Game
{
	public class EffectEventEntity : IHaveName
	{
		public string EventType { get; set; }

		public int EffectID { get; set; }

		/// <summary>
		/// The event type is the name GameData.EffectEvents is keyed by.
		/// </summary>
		public string Name
		{
			get { return EventType; }
		}
	}
}
