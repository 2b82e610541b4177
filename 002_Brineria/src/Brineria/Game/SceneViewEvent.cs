namespace Brineria.Game
{
	/// <summary>
	/// A scene shown, with how many times it has been viewed.
	/// </summary>
	public class SceneViewEvent
	{
		public string scene;
		public int views;
	}
}
