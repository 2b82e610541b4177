namespace Brineria.Game.UI
{
	public static class StateExtensions
	{
		/// <summary>
		/// Sets the value and renders it at once when the view renders on demand.
		/// </summary>
		public static void Render<T>(this IState<T> state, T value)
		{
			if (state == null)
			{
				return;
			}

			state.SetData(value);

			var renderer = state as UState;
			if (renderer != null)
			{
				renderer.Render();
			}
		}

		public static void RenderEmpty<T>(this IState<T> state)
		{
			Render(state, default(T));
		}
	}
}
