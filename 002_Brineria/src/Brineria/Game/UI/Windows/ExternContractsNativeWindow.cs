/*
 * Lists the main player's external contracts in an immediate-mode window. OnUpdate refetches the
 * list each update and raises blink while the window is minimized and any contract has run out of
 * time. It also carries out the navigation that buttons requested during drawing. DisplayGUI draws
 * either a small toggle button or a scrolling row of contract cards. Buttons only store
 * visitPlayer and focusConstruction; the next OnUpdate acts on them outside the GUI pass.
 */
namespace Brineria.Game.UI.Windows {
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using Brineria.Motion;
	using Brineria.UI;
	using BRARIMEX.Utility;

	public class ExternContractsNativeWindow : GUIWindowBase, IDisposable, IComponent, IRuntimeComponent, IUpdateComponent, IInitializeComponent {
		#region Constants

		public const string WindowName = "ExternContracts";

		#endregion Constants

		#region Variables

		protected List<PlayerContract> contracts;

		protected bool minimize = true;
		protected bool blink;
		protected Color blinkColor = Color.blue;
		protected float blinkTime = 1.0f;

		/// <summary>
		/// Requests left by the Visit and Focus buttons, consumed and cleared in OnUpdate.
		/// </summary>
		protected int? visitPlayer;
		protected int? focusConstruction;

		protected Rect basicView;
		protected Rect miniView;

		protected Vector2 scrollPosition;
		protected GUIStyle contractStyle;

		protected Easing blinkEase;

		protected GUILayoutOption contractMinWidth;
		protected GUILayoutOption minButtonHeight;

		#endregion Variables

		#region Properties

		public Player MainPlayer { get { return GameService.Active.Player; } }

		public Player ActivePlayer { get { return GameService.Active.View.ActiveView.Player; } }

		#endregion Properties

		#region Native Constructor

		public ExternContractsNativeWindow() {
			Name = WindowName;
			this.windowType = Brineria.UI.WindowType.Main;
		}

		#endregion Native Constructor

		#region Life Cycle

		public void OnUpdate() {
			contracts = MainPlayer.Commerce.GetExternalContracts();
			// Blinking happens only when minimized and at least one contract has TimeLeft of zero
			// or less.
			blink = minimize && contracts != null && contracts.Exists(x => x.TimeLeft <= 0);

			if (visitPlayer != null) {
				GameService.Active.GoToPlayerCity(visitPlayer.Value);
				visitPlayer = null;
			}

			// Runs after any city visit in the same update. The request is cleared only when the
			// camera move succeeds, so a failed move is retried on each later update.
			if (focusConstruction != null) {
				PlayerBuilding b = ActivePlayer.City.Entity.GetConstructionByID(focusConstruction.Value);
				if (CameraService.MoveToConstruction(b)) {
					focusConstruction = null;
				}
			}
		}

		protected override void InitGUI() {
			base.InitGUI();

			// The rects hold fractions of the screen and are converted to pixels by ViewportToRect
			// each time the window draws.
			basicView = new Rect(0.25f, 0.75f, 0.5f, 0.3f);
			miniView = new Rect(0.35f, 0.92f, 0.3f, 0.08f);
			minButtonHeight = GUILayout.MinHeight(30.0f);
			contractMinWidth = GUILayout.MinWidth(140.0f);
			contractStyle = GUI.skin.box;

			blinkEase = new SineEase { EaseMode = EasingMode.EaseOut };
		}

		protected override void DisplayGUI() {
			base.DisplayGUI();

			// Nothing is drawn until OnUpdate has fetched a non-null list.
			if (contracts == null)
				return;

			Color oldColor = GUI.backgroundColor;

			if (blink) {
				// The eased ping-pong value tints every control drawn afterwards, until the color
				// is restored at the end.
				GUI.backgroundColor = Color.Lerp(oldColor, blinkColor, GetPingPong(blinkTime));
			}

			if (minimize) {
				GUILayout.BeginArea(miniView.ViewportToRect(), GUI.skin.box);
				{
					if (GUILayout.Button("Extern Contracts", ExpandHeight)) {
						minimize = !minimize;
					}
				}
				GUILayout.EndArea();
			}
			else {
				Rect av = basicView.ViewportToRect();

				// Pins the bottom to the screen edge and sets the top to the larger of
				// Screen.height - 190 and av.xMin, so the area is at most 190 pixels tall; at a
				// height of 1080 it starts at 890 or lower.
				av.yMin = Mathf.Max(Screen.height - 190f, av.xMin);
				av.yMax = Screen.height;

				GUILayout.BeginArea(av, GUI.skin.box);
				{
					if (GUILayout.Button("minimize")) {
						minimize = !minimize;
					}

					scrollPosition = GUILayout.BeginScrollView(scrollPosition, false, false);

					GUILayout.BeginHorizontal();
					foreach (PlayerContract contract in contracts) {
						GUILayout.BeginVertical(contractStyle, contractMinWidth, ExpandHeight, DoNotExpandWidth);
						DisplayContract(contract);
						GUILayout.EndVertical();
					}
					GUILayout.EndHorizontal();

					GUILayout.EndScrollView();
				}
				GUILayout.EndArea();
			}

			// Restores the color so the blink tint does not carry into later GUI drawing.
			GUI.backgroundColor = oldColor;
		}

		protected void DisplayContract(PlayerContract contract) {
			Color oldColor = GUI.backgroundColor;

			GUILayout.Label("Contract");

			GUILayout.BeginHorizontal();
			GUILayout.Label("Player:");
			GUILayout.FlexibleSpace();
			GUILayout.Label(contract.ExecuterID.ToString("D"));
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Time:");
			GUILayout.FlexibleSpace();
			GUILayout.Label(TextService.Formatters.GetTime(contract.TimeLeft));
			GUILayout.EndHorizontal();

			// Pending contracts show yellow; expired ones pulse toward green with half the delay,
			// so they pulse twice as fast as the window blink.
			GUI.backgroundColor = contract.TimeLeft > 0
				? Color.yellow
				: Color.Lerp(oldColor, Color.green, GetPingPong(blinkTime / 2f));

			// When the active view already shows the executing player, only a camera focus is
			// queued; otherwise a city visit is queued with it.
			if (ActivePlayer.HasSameID(contract.ExecuterID)) {

				if (GUILayout.Button("Focus", minButtonHeight)) {
					focusConstruction = contract.ConstructionID;
				}
			}
			else {
				if (GUILayout.Button("Visit", minButtonHeight)) {
					visitPlayer = contract.ExecuterID;
					focusConstruction = contract.ConstructionID;
				}
			}

			GUI.backgroundColor = Color.red;

			if (GUILayout.Button("Delete", minButtonHeight)) {
				// Removes the contract from the main player, the active view's player and the
				// contract's own player, then marks building hovers dirty.
				GameService.Active.Player.Commerce.DeleteContract(contract);
				GameService.Active.View.ActiveView.Player.Commerce.DeleteContract(contract);
				contract.Player.Commerce.DeleteContract(contract);
				UIBuildingControl.SetDirtyEveryHover();
			}

			GUI.backgroundColor = oldColor;
		}

		/// <summary>
		/// Builds a triangle wave: time wraps over 2 * delay and the second half is mirrored, so
		/// the input to Ease runs from 0 up to delay and back. With delay 1 and Time.time 1.5,
		/// Repeat gives 1.5, which mirrors to 0.5.
		/// </summary>
		protected float GetPingPong(float delay) {
			float time = Mathf.Repeat(Time.time, delay * 2.0f);
			if (time >= delay) {
				time = delay * 2 - time;
			}
			return blinkEase.Ease(time);
		}

		#endregion Life Cycle
	}
}
