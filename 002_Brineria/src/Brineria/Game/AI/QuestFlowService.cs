/*
 * After quests advance, only the last task of each quest is checked. When that task is complete
 * and the advance came from a construction with a placing building, a greeting flow for that
 * building's professional is created. Mono lazily creates one shared instance.
 */
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using Brineria.Game.Data;

using Brineria.MVCS;
using Promises;
using BRARIMEX;
using UnityEngine;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game;

namespace Brineria.Game.AI {
	/// <summary>
	/// The interface to introduce new villagers.
	/// </summary>
    public partial class QuestFlowService {
		protected static QuestFlowService mono;

		private void CreateGreetingProf(IPlacingBuilding placingBuilding) {
			var greetingFlow = new FlowMeetTheBoundProfessional(placingBuilding.PlayerBuildingEntity);
			// Passes true only when the building is not currently focused.
			greetingFlow.AssignToBuilding(!placingBuilding.Focuser().IsFocused);
		}
		private void AfterTask(IAdvanceData advanceData, TaskData task) {
			var construction = advanceData as ConstructionAdvanceData;
			if (!task.IsComplete || construction == null || construction.PlacingBuilding == null) {
				return;
			}
			CreateGreetingProf(construction.PlacingBuilding);
		}
		public void OnQuestAdvance(IAdvanceData advanceData, IList<QuestData> quests) {
			foreach (var quest in quests) {
				var list = quest.GetTasks();
				// LastOrDefault gives null for a quest with no tasks, and such quests are skipped.
				var task = list.LastOrDefault();
				if (task != null) {
					AfterTask(advanceData, task);
				}
			}
		}
		public static QuestFlowService Mono => mono ?? (mono = new QuestFlowService());
    }
}
