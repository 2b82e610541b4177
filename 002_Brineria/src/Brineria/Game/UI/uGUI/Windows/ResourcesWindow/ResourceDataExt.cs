namespace Brineria.Game.UI.uGUI.Windows.ResourcesWindow
{
	public static class ResourceDataExt
	{
		/// <summary>
		/// How many of the entity the active player has.
		/// </summary>
		public static int HaveCount(this GameEntity entity)
		{
			return GameService.ActivePlayer.GetCount(entity);
		}
	}
}
