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

		/// <summary>
		/// Lets the modifier change a copy of the state, then sets that copy.
		/// </summary>
		public static void SetData<T>(this IState<T> state, StateModifier<T> modifier)
		{
			var stack = StateRef<T>.stack;
			var reference = stack.size > 0 ? stack.array[--stack.size] : new StateRef<T>();
			StateRef<T>.stack = stack;

			reference.state = state.GetData();
			modifier(reference);
			state.SetData(reference.state);
			reference.state = default(T);

			stack = StateRef<T>.stack;
			if (stack.array == null || stack.size >= stack.array.Length)
			{
				System.Array.Resize(ref stack.array, System.Math.Max(4, stack.size * 2));
			}

			stack.array[stack.size++] = reference;
			StateRef<T>.stack = stack;
		}

		public static void RenderEmpty<T>(this IState<T> state)
		{
			Render(state, default(T));
		}
	}
}
