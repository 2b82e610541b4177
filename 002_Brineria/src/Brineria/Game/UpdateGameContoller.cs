/*
 * Decides whether to prompt the player to update the game by comparing the update versions in the
 * DLC pack index with the running version from the injected game info. Inject must run first,
 * since both checks read info and dlcService. The forced prompt has no Later or Close button and
 * reopens itself after the store is opened. The soft prompt can be dismissed and yields to a
 * dialog owned by another game.
 */
using Brineria.Game;
using Brineria.Game.DLC;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;
using Brineria.UI;
using System;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game {

	public class UpdateGameContoller : IInjectable, IService {
		#region Service References

		protected IDlcGameInfo info;
		protected DlcService dlcService;

		#endregion

		public void Inject(IContext context) {
			context.AutoWire(ref info);
			context.AutoWire(ref dlcService);
		}

		/// <summary>
		/// Prefers the service's LatestPacks and falls back to the index of DlcPacks; it returns
		/// null when the service or both sources are missing.
		/// </summary>
		protected DlcPacksFile GetMergedDlcPack() {
			if (dlcService == null)
				return null;

			DlcPacksFile mergedPacks = dlcService.LatestPacks;
			if (mergedPacks != null)
				return mergedPacks;

			if (dlcService.DlcPacks == null)
				return null;

			return dlcService.DlcPacks.Index;
		}

		protected DlcUpdateVersion GetUpdateVersion() {
			DlcPacksFile mergedPack = GetMergedDlcPack();
			if(mergedPack == null)
				Debug.Log("UpdateGameContoller:: latest pack is null");

			if (mergedPack == null)
				return null;

			return mergedPack.UpdateVersion;
		}

		public bool ShowForceUpdateGameWindow() {
			Debug.Log("Main::ShowForceUpdateGameWindow");
			DlcUpdateVersion dlcver = GetUpdateVersion();
			if (dlcver == null)
			{
				Debug.Log("Main::ShowForceUpdateGameWindow version = null");
				return false;
			}

			if (dlcver.hasForceUpdateVersion)
			{
				Debug.Log("Main::ShowForceUpdateGameWindow open window " + dlcver.forceUpdateVersion + " current: " + info.Version);
				if (dlcver.forceUpdateVersion >= info.Version)
				{
					ShowUpdateGameWindow(true);
					return true;
				}
			}
			return false;
		}

		public bool ShowSoftUpdateGameWindow() {
			Debug.Log("Main::ShowSoftUpdateGameWindow");
			DlcUpdateVersion dlcver = GetUpdateVersion();
			if (dlcver == null)
				return false;

			if (dlcver.hasUpdateVersion)
			{
				Debug.Log("Main::ShowSoftUpdateGameWindow " + dlcver.updateVersion + " current: " + info.Version);
				if (dlcver.updateVersion >= info.Version)
				{
					ShowUpdateGameWindow(false);
					return true;
				}
			}
			return false;
		}

		public static void ShowUpdateGameWindow(bool force) {
			InfoDialogWindow window = WindowService.InfoDialogWindow;

			// A soft prompt leaves the dialog alone when it has an owner other than the active
			// game; a forced one clears it and takes it regardless.
			if (!force && window.HasOwner() && !window.HasOwner(GameService.Active))
				return;

			window.Clear();
			window.SetOwner(GameService.Active);
			window.SetTexts(GameLang.BUTTON_UPDATE, GameLang.NEWS_07_PUSH_ALT);
			window.SetButton(ButtonType.Blue, GameLang.BUTTON_UPDATE, () => {
				OpenGameStore();
				((IFuture)global::Promises.PromiseHelpers.Delay(0.1f)).Always(()=> {
					ShowUpdateGameWindow(force);
				});
			});

			if (!force) {
				window.SetButton(ButtonType.Orange, GameLang.BUTTON_LATER, () => {
					window.Close();
				});
				window.SetButton(ButtonType.Close, null, () => {
					window.Close();
				});
			}
		
			window.Initialize();
			window.ShowBackground(true);
			window.ToFront();
			window.Open();

		}

		private static void OpenGameStore() {
			string appId = Application.bundleIdentifier;

			// The store link is a market URI carrying this app's bundle identifier.
			Application.OpenURL(
				String.Format("market://details?id={0}", appId)
			);
		}
	}
}
