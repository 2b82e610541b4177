/*
 * Holds the bot that drives the player as one shared automation, created once by Initialize and
 * idle until SetActive(true) lets it tick. Each start or stop reports a BOT_START or BOT_STOP
 * event labelled with the strategy type name and the current time scale. The strategy comes from
 * the config's default when one is set.
 */
using System.Collections.Generic;
using Brineria.Analytics;
using Brineria.Automation;
using Brineria.Game.Analytics;
using UnityEngine;

namespace Brineria.Game.Automation
{
	public class PlayerAutomation : DefaultAutomation
	{
		public static readonly IdleUnit Idle = new IdleUnit();
		
		public static PlayerAutomation MainAutomation { get; private set; }
		public static void Initialize() {
			// Repeated calls keep the first instance.
			if (MainAutomation == null) {
				MainAutomation = new PlayerAutomation();
			}
		}
		public static bool MainAutomationIsActive() {
			return MainAutomation != null && MainAutomation.IsActive();
		}
		public static void MainAutomationSetActive(bool active) {
			if (MainAutomation != null) {
				MainAutomation.SetActive(active);
			}
		}
		public override void SetActive(bool active) {
			CanTick = active;
			AnalyticSystem.Event(CanTick ? GameAnalyticEvent.BOT_START : GameAnalyticEvent.BOT_STOP, $"{MainAutomation.CreateStrategy().GetType().Name} x {Time.timeScale}");
		}

		public PlayerAutomation()
		{
			Debug.Log("PlayerAutomation::PlayerAutomation");
			frequency = 2f;
			CanTick = false;
		}

		protected override IEnumerable<IAutomationUnit> GetAutomationUnits()
		{
				// Units are yielded lazily, in this order, each time the base class enumerates
				// them.
				yield return new BuildByDemand();
				yield return new GatherUnit();
				
				yield return new CaptureVisitors();
				
				yield return new QuestBoardUnit();

				yield return new WataraHuntingUnit();
				
				yield return new OpenTikiMenu();

				yield return new PopupRoutine();
				
				yield return new ClosePeopleDialog();
		}

		protected override IAutomationStrategy CreateStrategy()
		{
			// A missing config, or one with no default strategy, falls back to the base
			// automation's strategy.
			var config = PlayerAutomationConfig.Lazy;
			if(config != null && config.defaultStrategy != null)
				return config.defaultStrategy;

			return base.CreateStrategy();
		}
	}
}
