using System;
using System.Collections.Generic;

namespace Brineria.UI
{
	/// <summary>
	/// Window lookups over the shared window registry.
	/// </summary>
	public static class UIWindow
	{
		public static IUIWindow GetWindow(string name)
		{
			return WindowRegistry.Mono.GetWindow(name);
		}

		public static List<IUIWindow> GetWindows(Predicate<IUIWindow> match)
		{
			return WindowRegistry.Mono.GetWindows(match);
		}

		/// <summary>
		/// A window that becomes active is registered again if it had left the registry.
		/// </summary>
		public static void SetActive(IUIWindow window, bool active)
		{
			if (active && window != null && !WindowRegistry.Mono.Exists(window))
			{
				WindowRegistry.Mono.Add(window);
			}
		}
	}
}
