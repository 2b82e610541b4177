using Brineria.UI.uGUI;

namespace Brineria.UI
{
	public static class UIExtensions
	{
		public static T Open<T>(this T element, bool animate = true) where T : IUIElement
		{
			SetVisible(element, true, animate);
			return element;
		}

		public static T Close<T>(this T element, bool animate = true) where T : IUIElement
		{
			SetVisible(element, false, animate);
			return element;
		}

		/// <summary>
		/// Draws the element over its siblings.
		/// </summary>
		public static T ToFront<T>(this T element) where T : IUIElement
		{
			var component = element as UnityEngine.Component;
			if (component)
			{
				component.transform.SetAsLastSibling();
			}

			return element;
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
