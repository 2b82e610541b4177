/*
 * Sets up the interface for viewing another player's city. It opens the HUD in a visit mode chosen
 * from the current game view mode, then opens the player properties and context widget HUDs.
 */
using Brineria.Game.UI;
using Brineria.UI;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game
{
	public sealed class VisitPlayerView : MainPlayerView
	{
		public VisitPlayerView( PlayerService service ) : base( service )
		{
		}

		public override void LoadUI()
		{
			IHUDWindow hud = WindowService.HUDWindow;

			if( hud != null )
			{
				hud.Open( true );

				// Keeps CityVisit when that is the active view mode; every other mode is shown as
				// plain Visit.
				if( GameService.Active.View.ViewMode == GameViewMode.CityVisit )
				{
					hud.ViewMode = GameViewMode.CityVisit;
				}
				else
				{
					hud.ViewMode = GameViewMode.Visit;
				}
			}

			WindowService.PlayerPropertiesHUD.Open( true );

			WindowService.ContextWidgetHUD.Open( true );

			// Activates both widget groups together.
			notVisibleCharOrder.IsActive = notVisibleLeftWidgets.IsActive = true;
		}

		public override void LoadView()
		{
			base.LoadView();
		}
	}
}
