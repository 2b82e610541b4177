namespace Brineria.UI
{
	/// <summary>
	/// Marks objects that can draw themselves in an editor layout.
	/// </summary>
	public interface IEditorLayoutGUI
	{
	}
}
