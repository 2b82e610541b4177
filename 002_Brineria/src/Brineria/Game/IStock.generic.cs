/*
 * An empty generic marker interface for stocks of T.
 */
namespace Brineria.Game
{
	public interface IStock<T>
	{
	}
}
