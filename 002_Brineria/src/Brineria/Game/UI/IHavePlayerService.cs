/*
 * Gives access to a PlayerService from the implementing object.
 */
namespace Brineria.Game.UI
{
	public interface IHavePlayerService
	{
		PlayerService PlayerService { get; }
	}
}
