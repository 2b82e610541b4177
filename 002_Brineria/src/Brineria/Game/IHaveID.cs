/*
 * Marks a type that is identified by an integer ID.
 */
namespace Brineria.Game
{
	public interface IHaveID
	{
		int ID { get; }
	}
}
