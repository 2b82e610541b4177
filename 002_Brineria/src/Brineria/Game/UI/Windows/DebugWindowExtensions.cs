/*
 * Turns a callback typed to a Button subclass into an Action<DebugWindow.Button> and stores it in
 * the button's onClick or onRepaint, replacing any earlier handler. The On forms return the
 * wrapper, and the Set forms return the button so calls can be chained. Because the wrapper casts
 * with as, a handler invoked with a button that is not a T receives null.
 */
namespace Brineria.Game.UI.Windows {
	using System;

	public static class DebugWindowExtensions {
		/// <summary>
		/// Sets the click handler.
		/// </summary>
		public static Action<DebugWindow.Button> OnClick<T>(this T button, Action<T> onClick) where T : DebugWindow.Button {
			Action<DebugWindow.Button> onAction = (DebugWindow.Button x) => onClick(x as T);
			button.onClick = onAction;
			return onAction;
		}

		/// <summary>
		/// Sets the repaint handler.
		/// </summary>
		public static Action<DebugWindow.Button> OnRepaint<T>(this T button, Action<T> onRepaint) where T : DebugWindow.Button {

			Action<DebugWindow.Button> onAction = (DebugWindow.Button x) => onRepaint(x as T);
			button.onRepaint = onAction;
			return onAction;
		}


		/// <summary>
		/// Sets the click handler.
		/// </summary>
		public static T SetOnClick<T>(this T button, Action<T> onClick) where T : DebugWindow.Button {
			Action<DebugWindow.Button> onAction = (DebugWindow.Button x) => onClick(x as T);
			button.onClick = onAction;
			return button;
		}

		/// <summary>
		/// Sets the repaint handler.
		/// </summary>
		public static T SetOnRepaint<T>(this T button, Action<T> onRepaint) where T : DebugWindow.Button {
			Action<DebugWindow.Button> onAction = (DebugWindow.Button x) => onRepaint(x as T);
			button.onRepaint = onAction;
			return button;
		}
	}
}
