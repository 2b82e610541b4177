/*
 * A contract for objects that draw themselves when Render is called.
 */
namespace Brineria.UI
{
	public interface IRenderer
	{
		void Render();
	}
}
