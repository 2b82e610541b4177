/*
 * A gender paired with a list of outfit slots.
 */
using System.Collections.Generic;

namespace Brineria.Game.AI
{
	public class CategoryOutfit
	{
		public string gender;
		public List<OutfitSlot> slots = new List<OutfitSlot>();
	}
}
