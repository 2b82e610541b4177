/*
 * Debug window over the local GameFileServer. It shows the server's root path and highest player
 * ID, lists default and saved player IDs with Visit, Play and Delete actions, and can create a new
 * player save. The server is taken from GameFileServer.Active on first use and cached. Both ID
 * lists are rebuilt by UpdatePlayerKeys only when the window becomes visible or Refresh is
 * pressed, so create and delete do not change the shown rows by themselves. Each row loop breaks
 * right after an action runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using System.IO;
using BRARIMEX;
using Brineria.Game.AI;
using Brineria.Game.Network;


namespace Brineria.Game.UI.Windows {
	public class GameFileServerWindow : GUIWindowBase {
		public const string WindowName = "Test Server";

		protected GameFileServer server;
		protected int createPlayerID;
		protected List<int> playerKeys = new List<int>();
		protected List<int> defaultPlayerKeys = new List<int>();

		protected GUIStyle blockHeaderStyle;
		protected GUILayoutOption minIDWidth;
		protected GUILayoutOption maxButtonWidth;
		protected GUILayoutOption minButtonHeight;

		protected bool viewServerInfo;
		protected bool viewDefaultPlayers;
		protected bool viewPlayers = true;

		public GameFileServerWindow() {
			this.Name = WindowName;
		}

		public GameFileServer Server {
			// Caches only a non-null server; while Active is null, every access checks again.
			get { return server ?? (server = GameFileServer.Active); }
		}

		/// <summary>
		/// Order matters: OnLoadPlayer reads the createPlayerID that OnCreatePlayer has just set.
		/// </summary>
		public void PlayNewGame() {
			BuildingOpeningFlowService.Terminate();
			OnCreatePlayer();
			OnLoadPlayer(createPlayerID);
		}

		#region Style & Lifecycle
		protected override void InitGUI() {
			base.InitGUI();

			blockHeaderStyle = new GUIStyle(GUI.skin.label) { fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleLeft };
			minIDWidth = GUILayout.MinWidth(80.0f);
			maxButtonWidth = GUILayout.MaxWidth(100.0f);
			minButtonHeight = GUILayout.MinHeight(30.0f);
		}

		protected override void DisplayGUI() {
			base.DisplayGUI();

			if (Server == null) {
				GUILayout.Label("Local server does not exist!");
				return;
			}

			// -1 stands for no game or no player, so no listed ID gets highlighted.
			Player mainPlayer = (GameService.Active != null) ? GameService.Active.Player : null;
			Player visitPlayer = (GameService.Active != null) ? GameService.Active.View.VisitView.Player : null;

			int mainPlayerID = (mainPlayer != null) ? mainPlayer.ID : -1;
			int visitPlayerID = (visitPlayer != null) ? visitPlayer.ID : -1;

			GUILayout.BeginVertical(GUI.skin.box);
			viewServerInfo = LayoutCategory(viewServerInfo, "Server Info", blockHeaderStyle, minButtonHeight);
			if (viewServerInfo) {
				IndentLevel++;
				GUILayout.BeginHorizontal();
				GUILayout.Label("Path: ", DoNotExpandWidth);
				GUILayout.TextField(Server.RootDirectory);
				if (GUILayout.Button("Open", DoNotExpandWidth, minButtonHeight)) {
					new System.Diagnostics.Process() { StartInfo = { FileName = Server.RootDirectory } }.Start();
				}
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				GUILayout.Label("MaxID: ", DoNotExpandWidth);
				GUILayout.TextField(Server.MaxPlayerID.ToString("D"), DoNotExpandWidth);
				GUILayout.EndHorizontal();
				IndentLevel--;
			}

			
			GUILayout.EndVertical();
			GUILayout.BeginHorizontal();

			if (GUILayout.Button("Refresh", minButtonHeight)) {
				Server.Refresh();
				UpdatePlayerKeys();
			}


			if (GUILayout.Button("Create Player", minButtonHeight)) {
				OnCreatePlayer();
			}

			if (GUILayout.Button("Create & Play", minButtonHeight)) {
				PlayNewGame();
			}

			if (GUILayout.Button("Go Home", minButtonHeight)) {
				if (GameService.Active != null) {
					GameService.Active.GoToMainCity();
				}
				DebugWindow.Close();
			}

			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label("Your ID: ", DoNotExpandWidth);
			GUILayout.TextField(mainPlayerID.ToString("D"));
			GUILayout.EndHorizontal();

			GUILayout.BeginVertical(GUI.skin.box);
			viewDefaultPlayers = LayoutCategory(viewDefaultPlayers, string.Format("Default Players [{0}]", defaultPlayerKeys.Count), blockHeaderStyle, minButtonHeight);
			if (viewDefaultPlayers) {
				foreach (int playerID in defaultPlayerKeys) {
					Color backgroundColor = GUI.backgroundColor;

					GUILayout.BeginHorizontal();
					// try/finally keeps each BeginHorizontal matched and restores the color even
					// when a button breaks out of the loop.
					try {
						if (playerID == visitPlayerID)
							GUI.backgroundColor = Palette.Orange;

						GUILayout.Label("ID:", DoNotExpandWidth);
						GUILayout.TextField(string.Format("{0}", playerID), minIDWidth);

						GUI.backgroundColor = Color.green;

						if (GUILayout.Button("Visit", maxButtonWidth, minButtonHeight)) {
							OnVisitPlayer(playerID);
							// Stops drawing rows once the visit starts, since the window closes.
							break;
						}
					}
					finally {
						GUILayout.EndHorizontal();

						GUI.backgroundColor = backgroundColor;
					}
				}
			}
			GUILayout.EndVertical();


			GUILayout.BeginVertical(GUI.skin.box);
			viewPlayers = LayoutCategory(viewPlayers, string.Format("Players [{0}]", playerKeys.Count), blockHeaderStyle, minButtonHeight);
			if (viewPlayers) {
				foreach (int playerID in playerKeys) {
					Color backgroundColor = GUI.backgroundColor;

					GUILayout.BeginHorizontal();
					try {
						// When the main and visited player are the same ID, the visit color wins.
						if (playerID == mainPlayerID)
							GUI.backgroundColor = Color.green;
						if (playerID == visitPlayerID)
							GUI.backgroundColor = Palette.Orange;

						GUILayout.Label("ID:", DoNotExpandWidth);
						GUILayout.TextField(string.Format("{0}", playerID), minIDWidth);

						// The row highlight applies only to the ID field; each button sets its own
						// color.
						GUI.backgroundColor = Color.green;

						if (GUILayout.Button("Visit", maxButtonWidth, minButtonHeight)) {
							OnVisitPlayer(playerID);
							break;
						}

						GUI.backgroundColor = Color.yellow;

						if (GUILayout.Button("Play", maxButtonWidth, minButtonHeight)) {
							OnLoadPlayer(playerID);
							break;
						}

						GUI.backgroundColor = Color.red;

						if (GUILayout.Button("Delete", maxButtonWidth, minButtonHeight)) {
							// The row stays listed until UpdatePlayerKeys runs again, even though
							// Server.Refresh is called.
							OnDeletePlayer(playerID);
							break;
						}
					}
					finally {
						GUILayout.EndHorizontal();

						GUI.backgroundColor = backgroundColor;
					}
				}
			}
			GUILayout.EndVertical();

		}
		#endregion

		protected override void OnGetVisible() {
			base.OnGetVisible();
			UpdatePlayerKeys();
		}

		#region Actions
		protected virtual void OnCreatePlayer() {

			// Saves the current game first. The new ID is the highest stored ID plus one, so 41
			// gives 42. The second SaveGame runs after playerService.Save has been replaced with
			// the default save for the new ID.
			GameService.Active.SaveGame(true);
			createPlayerID = Server.GetMaxPlayerID() + 1;

			UnityEngine.Debug.Log("New Player ID: " + createPlayerID);

			GameSaveService saveService = GameService.Active.SaveService;
			PlayerService playerService = GameService.Active.PlayerService;
			playerService.Save = saveService.CreateDefaultPlayerSave(createPlayerID);

			GameService.Active.SaveGame(true);
			Server.Refresh();
		}

		protected virtual void OnVisitPlayer(int playerID) {

			GameService.Active.GoToPlayerCity(playerID);
			DebugWindow.Close();
		}

		protected virtual void OnLoadPlayer(int playerID) {
			DebugWindow.Close();
			// The window closes before loading. If there is no file for the ID, a new game starts
			// instead.
			byte[] data = Server.GetPlayerFile(playerID);
			if (data != null) {
				GameService.Active.LoadGameXmlBytes(data);
			}
			else {
				GameService.Active.NewGame();
			}
		}

		protected virtual void OnDeletePlayer(int playerID) {
			Server.DeletePlayer(playerID);
			Server.Refresh();
		}
		#endregion

		/// <summary>
		/// Rebuilds both sorted lists. Default IDs come from file names without their extension:
		/// "17.xml" gives 17, and names that are not integers are skipped. A null file list leaves
		/// the default list empty.
		/// </summary>
		protected void UpdatePlayerKeys() {
			var keys = Server.Players.Keys;
			playerKeys.Clear();
			playerKeys.Capacity = keys.Count;
			playerKeys.AddRange(keys);
			playerKeys.Sort();

			string[] fileNames = Server.GetDefaultPlayers();

 			defaultPlayerKeys.Clear();
			defaultPlayerKeys.Capacity = fileNames != null ? fileNames.Length : 0;

			if (fileNames == null) return;

			foreach (string file in fileNames) {
				int id;
				if (Int32.TryParse(Path.GetFileNameWithoutExtension(file), out id)) {
					defaultPlayerKeys.Add(id);
				}
			}

			defaultPlayerKeys.Sort();
		}

		#region Static
		/// <summary>
		/// Draws a header button marked "-" when open and "+" when closed, and returns the toggled
		/// state when clicked. Callers must store the result, since the state is passed in by
		/// value. A null style falls back to the skin's label.
		/// </summary>
		public static bool LayoutCategory(bool active, string category, GUIStyle style = null, params GUILayoutOption[] options) {
			if (style == null) {
				style = GUI.skin.label;
			}

			if (GUILayout.Button(string.Format("{0} {1}", active ? "-" : "+", category), style, options)) {
				active = !active;
			}

			return active;
		}
		#endregion

	}

}
