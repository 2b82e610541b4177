/*
 * Fills a data group with pet entries and hides the decor on the first item view.
 */
using Brineria;
using Brineria.Game;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.UI.uGUI;
using Brineria.UI;
using System.Collections.Generic;
using UnityEngine;

namespace Project.Game.UI.uGUI.Windows.PetJournal
{
	public class PetBuffsDataGroup : DataGroup<PetBaffsItemView, AvailablePet>
	{
		public override void SetData (IList<AvailablePet> dataBuffer)
		{
			base.SetData (dataBuffer);
			
			// Guards against an empty list, where no view exists.
			if(itemViews.Count > 0)
			{
				itemViews[0].HideDecor();
			}
		}

	}
}
