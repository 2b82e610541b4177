/*
 * Matches child tile views to map-part data by GameObject name. OnInitialize indexes the non-null
 * views by name, keeping the first on duplicates. SetData shows each view whose name is a key in
 * the dictionary, gives it that data and rebuilds items, and hides every other view.
 */
using Brineria.UI.uGUI;
using System.Collections.Generic;
using UnityEngine;
using Brineria.Game.UI.uGUI.UIComponents;

namespace Brineria.Game.UI.uGUI.Windows.WorldMap.Elements
{
	public class MapPartsView
		: ConstDataGroup<MapPartView, MapPartData>
	{
		protected readonly Dictionary<string, MapPartView> viewsMap = new Dictionary<string, MapPartView>();

		protected override void OnInitialize()
		{
			base.OnInitialize();

			foreach( var view in itemViews )
			{
				if( view == null )
					continue;

				if( viewsMap.ContainsKey( view.name ) )
					continue;

				viewsMap.Add( view.name, view );
			}
		}

		public void SetData( Dictionary<string, MapPartData> mapParts )
		{
			items.Clear();
			foreach( var view in itemViews )
			{
				var viewId = view.name;
				MapPartData partData;
				bool visible = mapParts.TryGetValue( viewId, out partData );
				if( visible )
				{
					view.SetData( partData );
					items.Add( partData );
				}

				view.SetVisible( visible );
			}
		}
	}
}
