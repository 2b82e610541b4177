/*
 * A typed category with start and end strings and a list of outfits.
 */
using System.Collections.Generic;

namespace Brineria.Game.AI
{
	public class WaypointOutfitCategory
	{
		public string type;
		public string start;
		public string end;
		public List<CategoryOutfit> Outfits = new List<CategoryOutfit>();
	}
}
