/*
 * Defines the abstract load and unload contract for player views, and unloads the view when the
 * component is disposed on the managed path.
 */
namespace Brineria.Game
{
	public abstract class PlayerView : PlayerService.ReactiveComponent
	{
		public abstract void LoadView();

		public abstract void UnloadView();

		protected PlayerView( PlayerService service ) : base( service )
		{
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );

			if( disposing )
			{
				UnloadView();
			}
		}
	}
}
