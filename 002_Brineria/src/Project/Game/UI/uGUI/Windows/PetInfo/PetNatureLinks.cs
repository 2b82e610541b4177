/*
 * Shows one of three nature backgrounds (water, land or air) and hides the one shown before,
 * keeping the current element in selected.
 */
using Brineria.Game;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;

namespace Project.Game.UI.uGUI.Windows.PetInfo
{
	public class PetNatureLinks : UILinksStore
	{
		protected uGUIElement selected;
		
		public uGUIElement Water 
		{
			get
			{
				return RequireComponentByObject<uGUIElement>("water");
			}
		}
		
		public uGUIElement Land
		{
			get
			{
				return RequireComponentByObject<uGUIElement>("land");
			}
		}
		
		public uGUIElement Air
		{
			get
			{
				return RequireComponentByObject<uGUIElement>("air");
			}
		}
		
		/// <summary>
		/// Does nothing when the nature maps to the element already shown. A nature with no mapping
		/// yields null, which hides the previous element and shows none. The second SetVisible
		/// argument is true only when another element was shown before.
		/// </summary>
		public void SetNature(PetNature petNature)
		{
			uGUIElement elem = GetElementByNature(petNature);
			
			if(!ReferenceEquals(selected, elem))
			{
				if(!ReferenceEquals(selected, null))
				{
					selected.SetVisible(false);
				}
					
				if(!ReferenceEquals(elem, null))
				{
					elem.SetVisible(true, !ReferenceEquals(selected, null));
				}
			}
			
				
			selected = elem;
				
		}
		
		private uGUIElement GetElementByNature(PetNature nature)
		{
			switch(nature)
			{
				case PetNature.Air:
					return Air;
					
				case PetNature.Land:
					return Land;
					
				case PetNature.Water:
					return Water;
			}
			
			return null;
		}
		
	}
}
