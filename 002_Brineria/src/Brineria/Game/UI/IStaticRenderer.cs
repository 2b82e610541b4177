namespace Brineria.Game.UI
{
	/// <summary>
	/// Renders what does not change with data, such as localised labels.
	/// </summary>
	public interface IStaticRenderer
	{
		void RenderStatic();
	}
}
