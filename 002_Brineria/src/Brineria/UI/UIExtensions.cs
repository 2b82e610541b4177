using Brineria.UI.uGUI;

namespace Brineria.UI
{
	public static class UIExtensions
	{
		public static void Open(this IUIElement element, bool animate = true)
		{
			SetVisible(element, true, animate);
		}

		public static void Close(this IUIElement element, bool animate = true)
		{
			SetVisible(element, false, animate);
		}

		/// <summary>
		/// Elements that can animate do so when asked; any other element switches at once.
		/// </summary>
		private static void SetVisible(IUIElement element, bool visible, bool animate)
		{
			if (element == null)
			{
				return;
			}

			var animated = element as uGUIElement;
			if (animate && animated != null)
			{
				animated.AnimateVisibility(visible);
				return;
			}

			element.Visible = visible;
		}

		public static bool GetVisible(this IUIElement element)
		{
			return element != null && element.Visible;
		}

		public static bool Focus(this IUIElement element)
		{
			var focusable = element as uGUIElement;
			return focusable != null && focusable.FocusObject.Focus();
		}

		public static void SetText(this IUIText text, string value)
		{
			if (text != null)
			{
				text.Text = value;
			}
		}
	}
}
