/*
 * Extends the construction context provider with the canvases and rects needed to place the active
 * view.
 */
using UnityEngine;
using BRARIMEX;

using Brineria.Game.UI.Data;

namespace Brineria.Game.UI.uGUI.Windows
{
	public interface IFitToScreenDataProvider : IConstructionContextDataProvider
    {
		Rect GetRectOfActiveView();

		Canvas Canvas{ get; }
		RectTransform ViewZone { get; }
		Canvas CacheCanvas{ get; }
    }
}
