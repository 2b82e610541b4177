/*
 * Marks a type that exposes a float border value.
 */
namespace Brineria.Game
{
	public interface IHaveBorder
	{
		float Border { get; }
	}
}
