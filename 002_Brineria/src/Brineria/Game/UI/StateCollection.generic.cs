namespace Brineria.Game.UI
{
	/// <summary>
	/// A state collection whose views are of type T.
	/// </summary>
	public abstract class StateCollection<T> : StateCollection where T : class
	{
		protected abstract bool SwitchViewVisibility(T view, bool visible);

		protected override bool SwitchViewVisibility(object view, bool visible)
		{
			var typed = view as T;
			return typed != null && SwitchViewVisibility(typed, visible);
		}
	}
}
