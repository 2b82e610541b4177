/*
 * One craft hover entry, holding the asset uri of its icon.
 */
using Brineria.ResourceSystem;

namespace Brineria.Game.UI.Views
{
	public struct CraftHoverState
	{
		public AssetUri icon;
	}
}
