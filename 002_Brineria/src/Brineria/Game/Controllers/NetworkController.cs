/*
 * Routes URL opening through the shared info dialog: allowed URLs open only after the player
 * confirms with the blue button, and restricted ones get a notice naming the URL.
 */
using BRARIMEX;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using Brineria.Game.UI.uGUI.Windows;

namespace Brineria.Game.Controllers
{
	/// <summary>
	/// Implements logic to do checks on all URL mentioned in application and to open it or to restrict it 
	/// as per requirement.
	/// </summary>
	public class NetworkController : IService, IInjectable
	{
		protected NetworkService networkService;

		public void Inject(IContext context)
		{
			context.AutoWire(ref networkService);
		}

		public void OpenURL(string url)
		{
			var result = networkService.CanOpenURL(url);

			// Truth is the network service's allow decision; the URL itself is opened inside the
			// button callback, not here.
			if (result.Truth)
			{
				var message = TextService.SettingsWindow.OutOfAppDescruption;

				var window = WindowService.InfoDialogWindow;

				window.SetTexts(TextService.SettingsWindow.OutOfAppTitle, message);
				window.SetButton(ButtonType.Blue, TextService.SettingsWindow.OutOfAppOK, () =>
				{
					networkService.OpenURL(url);
				});
				window.SetButton(ButtonType.Close, null, null);

				window.Open().ToFront();
			}
			else
			{
				var message = TextService.SettingsWindow.OutOfAppRestrictedDescruption(url);

				var window = WindowService.InfoDialogWindow;

				window.SetTexts(TextService.SettingsWindow.OutOfAppTitle, message);
				// No handler is attached here, so pressing this button opens nothing.
				window.SetButton(ButtonType.Blue, TextService.SettingsWindow.OutOfAppOK, null);
				window.SetButton(ButtonType.Close, null, null);

				window.Open().ToFront();
			}
		}
	}
}
