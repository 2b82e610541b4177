/*
 * Modal window for editing the main player's profile in place. Each GUI pass draws a panel
 * covering the middle 60% of the screen in both directions, with a close button, the player's ID
 * and fields for name, e-mail and Facebook ID. Whatever each text field returns is written
 * straight back into the profile, so edits apply at once, with no separate save step here. The [X]
 * button toggles Visible.
 */
namespace Brineria.Game.UI.Windows {
	using UnityEngine;
	using BRARIMEX.Utility;

	public class PlayerProfileNativeWindow : GUIWindowBase {
		#region Constants

		public const string WindowName = "PlayerProfile";

		#endregion Constants

		#region Variables

		protected Rect basicView;

		protected GUIStyle headerStyle;
		protected GUILayoutOption maxLabelWidth;
		protected GUILayoutOption minButtonHeight;

		#endregion Variables

		#region Properties

		/// <summary>
		/// This is the main game player, not the player of the current view.
		/// </summary>
		public Player ActivePlayer { get { return GameService.Active.Player; } }
		#endregion Properties

		#region Native Constructor

		public PlayerProfileNativeWindow() {
			Name = WindowName;
			this.windowType = Brineria.UI.WindowType.Modal;
		}

		#endregion Native Constructor

		#region Life Cycle

		protected override void InitGUI() {
			base.InitGUI();

			basicView = new Rect(0.2f, 0.2f, 0.6f, 0.6f);

			headerStyle = new GUIStyle(GUI.skin.label) { fontStyle = FontStyle.Bold, fontSize = 18 };
			maxLabelWidth = GUILayout.MaxWidth(120.0f);
			minButtonHeight = GUILayout.MinHeight(30.0f);
		}

		protected override void DisplayGUI() {
			base.DisplayGUI();

			Rect av = basicView.ViewportToRect();
			PlayerProfile profile = ActivePlayer.Profile;

			GUILayout.BeginArea(av, GUI.skin.box); {
				GUILayout.BeginHorizontal(headerStyle); {
					GUILayout.Label("Profile");
					GUILayout.FlexibleSpace();
					// Toggling Visible hides the window when clicked from an open window.
					if (GUILayout.Button("[X]", minButtonHeight)) {
						Visible = !Visible;
					}
				}
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal(); {
					GUILayout.Label("Your ID:", maxLabelWidth);
					// The field's return value is discarded, so typing here does not change the
					// ID.
					GUILayout.TextField(ActivePlayer.ID.ToString("D"));
				}
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal(); {
					GUILayout.Label("Name:", maxLabelWidth);
					// A null name becomes an empty string after the first draw, because the
					// field's result is assigned back.
					profile.name = GUILayout.TextField(profile.name ?? string.Empty);
				}
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal(); {
					GUILayout.Label("E-mail:", maxLabelWidth);
					profile.email = GUILayout.TextField(profile.email ?? string.Empty);
				}
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal(); {
					GUILayout.Label("FaceBook ID:", maxLabelWidth);
					profile.facebookID = GUILayout.TextField(profile.facebookID ?? string.Empty);
				}
				GUILayout.EndHorizontal();

			}
			GUILayout.EndArea();
		}

		#endregion Life Cycle
	}
}
