/*
 * One outfit slot, identified only by a guid string.
 */
namespace Brineria.Game.AI
{
	public class OutfitSlot
	{
		public string guid;
	}
}
