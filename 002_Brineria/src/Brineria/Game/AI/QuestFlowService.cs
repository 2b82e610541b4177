using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Behaviors;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Resources;
using Moana.Behaviors.ControlFlow;
using Moana.Configuration;
using Brineria.Game.Support.ConsumerSurvey;
using Moana.Extensions;
using Brineria.Game.Adventure.Flows;
using Brineria.Game.AI.Flows;
using Brineria.Game.Data;
using Brineria.Game.Data.Flow;
using Brineria.Game.Data.Metrics;
using Brineria.Game.Managers;
using Brineria.Game.Unlocks;
using Brineria.Game.Visitor;

using Brineria.MVCS;
using Promises;
using BRARIMEX;
using UnityEngine;
using CityBuilder.Buildings.Editing;
using Brineria.Game.Adventure.Flows.HelpCitizen;
using Brineria.Game.Adventure.Flows.HelpCitizen.Elements;
using Brineria.Game.Adventure.Flows.VillageHall;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Tutorial;
using Moana.Behaviors;
using Brineria.Game.Tracking;
using Brineria.Game;

namespace Brineria.Game.AI {
	/// <summary>
	/// The interface to introduce new villagers.
	/// </summary>
    public partial class QuestFlowService {
		protected static QuestFlowService mono;

		private void CreateGreetingProf(IPlacingBuilding placingBuilding) {
			var greetingFlow = new FlowMeetTheBoundProfessional(placingBuilding.PlayerBuildingEntity);
			// The greeting is tied to the building as its own focus only when the building is not
			// already focused.
			greetingFlow.AssignToBuilding(!placingBuilding.Focuser().IsFocused);
		}
		public void OnQuestAdvance(IAdvanceData advanceData, IList<QuestData> quests) {
			foreach (var quest in quests) {
				var list = quest.GetTasks();
				// Only the last task of each advanced quest is passed on; quests without tasks are
				// skipped.
				var task = list.LastOrDefault();
				if (task != null) {
					AfterTask(advanceData, task);
				}
			}
		}
		/// <summary>
		/// Created lazily on first access; not thread safe.
		/// </summary>
		public static QuestFlowService Mono => mono ?? (mono = new QuestFlowService());
    }
}
