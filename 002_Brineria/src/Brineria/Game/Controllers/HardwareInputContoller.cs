/*
 * Handles the hardware back key (Escape) except during the primary tutorial. When the key is
 * released, it gathers the visible windows from the window registry, leaving out the names in the
 * allowed list. It orders them by their position in a depth-first walk of their root canvas and
 * acts on the last one. That window is closed through the construction context if it belongs to
 * it; otherwise it is told the back key was pressed. If no window qualifies or no canvas root is
 * found, a quit confirmation dialog opens instead. Both arrays are reused buffers that are cleared
 * on each call.
 */
using System;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.Controllers
{
	public class HardwareInputContoller : RuntimeComponent, System.Collections.Generic.IComparer<IUIWindow>
	{

		protected readonly DynamicArray<uGUIWindow> windowsSortRegistry = new DynamicArray<uGUIWindow>();
		protected readonly DynamicArray<IUIWindow> openedWindows = new DynamicArray<IUIWindow>();

		public HardwareInputContoller()
            : base(true)
        { }
		
		private static readonly string[] allowed = new string[]
		{
			"hud-buttom-window",
			"widgets-hud",
			"player-properties",
			"construction-context-controller"
		};

		public void OnUpdate()
		{
			if (GameService.IsPrimaryTutorial())
			{
				return;
			}

			// Because of the short-circuit, the quit dialog appears only when TryPopWindow handled
			// nothing.
			if (Input.GetKeyUp(KeyCode.Escape) && !TryPopWindow())
			{
				CloseApp();
			}
		}

		public bool TryPopWindow()
		{
			openedWindows.Clear();
			CollectOpenedWindows(openedWindows);

			if (openedWindows.Count > 0)
			{
				var uiRoot = GetCanvasRoot(openedWindows);
				if (uiRoot == null)
				{
					return false;
				}
				windowsSortRegistry.Clear();
				UpdateWindowSortRegistry(uiRoot);
				// After sorting, the last index holds the window found last in the hierarchy walk,
				// which is drawn on top.
				openedWindows.Sort(this);
				var targetWindow = openedWindows[openedWindows.Count - 1];
				if (!TryCloseByContext(targetWindow))
				{
					TryCloseByWindow(targetWindow);
				}
				return true;
			}

			return false;
		}

		private bool TryCloseByContext(IUIWindow window)
		{
			var context = WindowService.ContractWindow as UI.uGUI.Windows.uGUIConstructionContextController;
			var result = context != null;
			result = result && context.Visible;
			// The context path applies only when the construction context window is visible and
			// lists this window among its layout objects; closing then means blurring UI focus.
			result = result && Array.IndexOf(context.layoutObjects, window) != -1;
			if (result)
			{
				FocusService.Mono.UI.Blur(false);
			}

			return result;
		}

		/// <summary>
		/// Windows that are not back-touch receivers stay open, yet TryPopWindow still returns
		/// true.
		/// </summary>
		private static void TryCloseByWindow(IUIWindow window)
		{
			var worldMap = window as IBackTouchReceiver;
			if (worldMap != null)
			{
				worldMap.OnBackTouched();
			}
		}

		/// <summary>
		/// Windows missing from the registry, or not uGUIWindow, get index -1 and sort first.
		/// Example: with registry [A, B, C] and opened windows {C, A}, the indices are 2 and 0, so
		/// A sorts before C and C is targeted.
		/// </summary>
		public int Compare(IUIWindow x, IUIWindow y)
		{
			int indexX = windowsSortRegistry.IndexOf(x as uGUIWindow);
			int indexY = windowsSortRegistry.IndexOf(y as uGUIWindow);
			return indexX - indexY;
		}

		private void CollectOpenedWindows(DynamicArray<IUIWindow> buffer)
		{
			var windowsRegistry = Brineria.UI.WindowRegistry.Mono.Windows;
			foreach (var window in windowsRegistry)
			{
				IUIWindow wind = window.Value;
				bool valid = Array.IndexOf<string>(allowed, wind.Name) == -1;
				if (valid && wind.Visible)
				{
					buffer.Add(wind);
				}
			}
		}

		private GameObject GetCanvasRoot(DynamicArray<IUIWindow> buffer)
		{
			for (int i = 0; i < buffer.Count; i++)
			{
				var uiWindow = buffer[i] as uGUIElement;

				if (uiWindow == null)
				{
					continue;
				}

				var rect = uiWindow.RectTransform;
				var canvas = rect.GetRootCanvas();

				if (canvas == null)
				{
					continue;
				}

				return canvas.rootCanvas.gameObject;
			}

			return null;
		}

		/// <summary>
		/// Recurses only into children without a uGUIWindow, so windows nested inside another
		/// window are not recorded.
		/// </summary>
		private void UpdateWindowSortRegistry(GameObject root)
		{
			for (int i = 0; i < root.transform.childCount; i++)
			{
				var child = root.transform.GetChild(i);
				var window = child.GetComponent<uGUIWindow>();
				if (window != null)
				{
					windowsSortRegistry.Add(window);
				}
				else
				{
					UpdateWindowSortRegistry(child.gameObject);
				}
			}
		}

		public void CloseApp()
		{
			var window = WindowService.InfoDialogWindow;
			if (window == null)
			{
				return;
			}

			window.SetTexts(TextService.OutOfApp.Tilte, TextService.OutOfApp.Description);
			window.SetButton(Game.UI.uGUI.Windows.ButtonType.Blue, TextService.OutOfApp.ConfirmButton, CloseAppHandler);
			window.SetButton(Game.UI.uGUI.Windows.ButtonType.Close, null, null);

			window.Open().ToFront();
		}

		private void CloseAppHandler()
		{
			Application.Quit();
		}

	}
}
