/*
 * An era config entry: ID, name and a population number.
 */
namespace Brineria.Game
{
	public class EraEntity : IHaveID, IHaveName
	{
		public int population;

		public int ID { get; set; }

		public string Name { get; set; }
	}
}
