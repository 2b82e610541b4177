/*
 * Handles interaction with professionals. An interact event either emits a level-up attempt, when
 * proficiency allows one, or shows a speech bubble, and a stop event closes that bubble. Each
 * event carries a prof ID, which FetchProfByID resolves into the shared prof and profView fields
 * from the active player's staff and the NPC manager.
 */
using Brineria.Game.UI;
using Brineria.Game.AI.Managers;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Dialogs;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using UnityEngine.Assertions;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI.uGUI.Windows.WorldMap;

namespace Brineria.Game
{
	public class ProfController : EventController
	{
		protected PlayerProf prof;
		protected RuntimeProfessional profView;

		public ProfController()
		{
			this.Route<int>(ProfEvent.INTERACT, InteractWithProf);
			this.Route<int>(ProfEvent.STOP_INTERACT, HideProfBubble);
		}

		static ProfController()
		{
			// Registers a parameterless factory for this type with BRARIMEX.Factory.
			BRARIMEX.Factory.Initialize(typeof(ProfController), () => new ProfController());
		}

		private void InteractWithProf(int profID)
		{
			FetchProfByID(profID);

			if (prof.Proficiency.CanLevelup())
			{
				ProfEvent.TRY_LEVEL_UP.Emit(prof);
			}
			else
			{
				ShowProfBubble(profID);
			}
		}

		public void ShowProfBubble(int profID)
		{
			FetchProfByID(profID);
			
			var window = WindowService.ProfBubble;

			window.SetData(new ProfBubbleData
			{
				prof = prof,
				profView = profView,
				speech = TextService.GetText(prof.Entity.GetBubbleSpeech())
			});

			window.Open();
		}

		public void HideProfBubble(int profID)
		{
			FetchProfByID(profID);

			var window = WindowService.ProfBubble;
			var profData = window.GetData();
			// Checks against the prof stored in the bubble's data, not the freshly fetched fields,
			// so a stop event for a different prof leaves the current bubble open.
			if (profData.prof == null || profData.prof.ProfId != profID)
			{
				return; // Another prof already talking
			}
			window.Close();
		}

		protected void FetchProfByID(int profID)
		{
			Player player = GameService.ActivePlayer;
			prof = player.Staff.GetProf(profID);
			profView = NpcManager.Mono.GetProfessional(prof);
		}
	}
}
