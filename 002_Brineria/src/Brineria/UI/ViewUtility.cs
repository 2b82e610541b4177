using Brineria.Game.UI;
using Brineria.UI.uGUI;
using UnityEngine;

namespace Brineria.UI
{
	public static class ViewUtility
	{
		/// <summary>
		/// Views and elements count once their Initialize has run; any other component always.
		/// </summary>
		public static bool IsInitialized(Component component)
		{
			var view = component as View;
			if (view != null)
			{
				return view.IsInitialized;
			}

			var element = component as uGUIElement;
			if (element != null)
			{
				return element.IsInitialized;
			}

			return component;
		}

		public static bool IsActive(Component component)
		{
			var behaviour = component as Behaviour;
			if (behaviour != null)
			{
				return behaviour.isActiveAndEnabled;
			}

			return component && component.gameObject.activeInHierarchy;
		}
	}
}
