/*
 * Creates a T on demand; data groups call it to add views.
 */
namespace Brineria.Game.UI
{
	public interface IFactory<T>
	{
		T Create();
	}
}
