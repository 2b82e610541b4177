using System;
using Brineria.Game.UI.Symbols;
using Brineria.UI.uGUI;
using UnityEngine.EventSystems;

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

		/// <summary>
		/// Opens the element first unless asked not to, then focuses it.
		/// </summary>
		public static bool Focus(this IUIElement element, bool force = false, bool open = true)
		{
			if (open)
			{
				element.Open();
			}

			var focusable = element as uGUIElement;
			return focusable != null && focusable.FocusObject.Focus(force);
		}

		public static void SubscribeClick(this uGUIEventListener listener, Action<uGUIEventListener> action)
		{
			listener.TrySubscribe(EventTriggerType.PointerClick, action);
		}

		/// <summary>
		/// A button keeps the action as its click command; any other store runs it on a click of
		/// its object.
		/// </summary>
		public static void SubscribeClick(this UILinksStore links, Action action)
		{
			var button = links as ButtonLinks;
			if (button != null)
			{
				ButtonLinksExtension.SubscribeClick(button, action);
				return;
			}

			uGUIEventListener.Get(links.GameObject).TrySubscribe(EventTriggerType.PointerClick, x => action());
		}

		public static void InitLinks(this UnityEngine.Component owner, IUILinks links)
		{
			UILinks.InitLinks(links, owner.gameObject);
		}

		/// <summary>
		/// Runs the action and hands back the element, for chained setup calls.
		/// </summary>
		public static T Chain<T>(this T element, Action action) where T : IUIElement
		{
			action();
			return element;
		}

		public static void Activate(this IUIText text, bool active)
		{
			var component = text as UnityEngine.Component;
			if (component)
			{
				component.gameObject.SetActive(active);
			}
		}

		public static UnityEngine.GameObject GameObject(this IUIText text)
		{
			var component = text as UnityEngine.Component;
			return component ? component.gameObject : null;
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
