/*
 * An effect config entry with a settable ID, name and path.
 */
namespace Brineria.Game
{
	public class EffectEntity : IHaveID, IHaveName
	{
		public int ID { get; set; }

		public string Name { get; set; }

		public string Path { get; set; }
	}
}
