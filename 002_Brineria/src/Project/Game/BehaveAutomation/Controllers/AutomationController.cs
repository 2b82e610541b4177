/*
 * Runs a sequence of automation configs one after another and writes the reports of each.
 * ApplyStrategy loads and advances the persisted cycle log, picks the configs for this cycle,
 * applies the time scale, resets the output folder and starts the first config. ApplyAutomation
 * applies a config to the active player, registers its reporters and starts a
 * SimpleBehaveAutomation whose Finished event calls RunNextAutomation. RunNextAutomation flushes
 * the reports of the run that just ended, then starts the next config or quits the application.
 */
using System;
using System.IO;
using System.Linq;
using Brineria;
using Brineria.Game.Automation;
using Brineria.Game.BehaveAutomation;
using BRARIMEX.Collections;
using Project.Game.BehaveAutomation.Configs;
using BRARIMEX;
using UnityEngine;

namespace Project.Game.BehaveAutomation.Controllers
{
	public class AutomationController
	{
		/// <summary>
		/// Backing field for the lazily created shared instance.
		/// </summary>
		protected static AutomationController mono;

		public AutomationLog AutomationLog { get; set; }


		public string ReportOutputPath;
		public string ReportSummaryOuputPath;
		
		protected string AutomationLogPath;
		protected DynamicArray<AutomationConfig> AutomationConfigs;

		public AutomationController()
		{
			ReportOutputPath = Application.persistentDataPath + "/automation_output/";
			AutomationLogPath = Application.persistentDataPath + "/automation_log.json";
			ReportSummaryOuputPath = ReportOutputPath + "automation_summary.txt";
		}

		public static AutomationController Mono
		{
			get { return mono ?? (mono = new AutomationController()); }
		}


		public AutomationConfig CurrentAutomationConfig { get; set; }

		public bool AutomationPaused
		{
			get { return simpleBehaveAutomation != null && simpleBehaveAutomation.IsPaused; }
		}

		public GameAutomation GameAutomation { get; set; }

		public void ApplyStrategy(GameAutomation gameAutomation)
		{
			GameAutomation = gameAutomation;

			// Must run before ConfigsForCycle, because it sets currentAutomationRunIndex from the
			// log.
			InitializeAutomationLog();

			AutomationConfigs = GameAutomation.ConfigsForCycle(currentAutomationRunIndex);
			
			if (GameAutomation.timeScale != null)
			{
				Time.timeScale = GameAutomation.timeScale.Value;
			}

			if (GameAutomation.terminate)
			{
				var botTerminator = new BotTerminator(
					GameAutomation.maxTimeInSeconds != null ? GameAutomation.maxTimeInSeconds.Value : int.MaxValue,
					int.MaxValue, //no quest limit
					GameAutomation.timeoutInSeconds != null ? GameAutomation.timeoutInSeconds.Value : int.MaxValue);
			}

			// Any earlier output is deleted, so the folder and the summary file hold results from
			// this launch only.
			if (!Directory.Exists(ReportOutputPath))
			{
				Directory.CreateDirectory(ReportOutputPath);
			}
			else
			{
				Directory.Delete(ReportOutputPath, true);
				Directory.CreateDirectory(ReportOutputPath);
			}

			// With no configs for this cycle, nothing starts and quitAfterAutomation is never
			// checked.
			if (AutomationConfigs.Count > 0)
			{
				RunNextAutomation();
			}
		}

		private int currentAutomationRunIndex = 0;
		private int currentAutomationIndex = 0;

		private void RunNextAutomation()
		{
			simpleBehaveAutomation = null;

			BotReportManager mgr = BotReportManager.Mono;
			// Reporters from the run that just ended are prepared, written, summarised and cleared
			// before the next config adds its own.
			mgr.PrepareReports();

			foreach (var reporter in mgr.Reporters)
			{
				var path = ReportOutputPath + reporter.ReportName;
				reporter.WriteToFile(path);

				// Each reporter appends one line such as "OK SCREENSHOT" or "FAIL
				// JUNGLE_TREES_ON_LOCKED_TERRITORY" to the summary file.
				File.AppendAllText(ReportSummaryOuputPath,
					$"{(reporter.Success ? "OK" : "FAIL")} " + reporter.ReportName + "\n");
			}

			mgr.PrintOutput();
			mgr.ClearReporters();

			// currentAutomationIndex advances before the config is applied, so a disabled config
			// that calls straight back into this method moves on to the next config instead of
			// repeating.
			if (currentAutomationIndex < AutomationConfigs.Count)
			{
				var config = AutomationConfigs[currentAutomationIndex];

				currentAutomationIndex++;

				Debug.Log($"Automation started with strategy {config.Strategy}");
				ApplyAutomation(config);
			}
			else if (GameAutomation.quitAfterAutomation != null && GameAutomation.quitAfterAutomation.Value)
			{
				Application.Quit();
			}
		}


		public void ApplyAutomation(AutomationConfig automationConfig)
		{
			CurrentAutomationConfig = automationConfig;
			if (!automationConfig.ConfigEnabled)
			{
				// A disabled config still flushes the reports and moves directly to the next
				// config.
				RunNextAutomation();
				return;
			}

			var player = GameService.ActivePlayer;

			ApplyConfig(player, automationConfig);

			BotReportManager mgr = BotReportManager.Mono;

			//collect reporter infos
			for (int i = 0; i < automationConfig.Reports.size; i++)
			{
				string reporter = automationConfig.Reports.array[i];

				IAutomationReporter reporterInterface = null;


				// An unknown name leaves the reporter null, and it is ignored.
				switch (reporter)
				{
					case "BUILDING_RESOURCES":
						reporterInterface = new AutomationBuildingAssetReport();
						break;
					case "PLANT_AND_COLLECT":
						reporterInterface = new AutomationPlantCollectReport();
						break;
					case "SCREENSHOT":
						reporterInterface = new ScreenshotReport();
						break;
					case "JUNGLE_TREES_ON_LOCKED_TERRITORY":
						reporterInterface = new LockedTerritoryReporter();
						break;
					case "MAUI_CHALLENGE":
						reporterInterface = new MauiChallengeReporter();
						break;
				}

				if (reporterInterface != null)
				{
					// The reporter is added before Initialize; MauiChallengeReporter subscribes to
					// its events inside Initialize.
					mgr.AddReporter(reporterInterface);
					reporterInterface.Initialize();
				}
			}

			// Only an enabled automation hooks Finished, so a config with automation off ends the
			// chain after its setup.
			if (automationConfig.AutomationEnabled)
			{
				if (simpleBehaveAutomation != null)
				{
					simpleBehaveAutomation.SetActive(false);
				}

				simpleBehaveAutomation =  new SimpleBehaveAutomation();
				simpleBehaveAutomation.Initialize(automationConfig);
				simpleBehaveAutomation.Finished += RunNextAutomation;
				simpleBehaveAutomation.SetActive(true);
			}
		}

		/// <summary>
		/// Only the fields set in the config are applied; hard currency goes to Coins and soft
		/// currency goes to Money.
		/// </summary>
		protected void ApplyConfig(Brineria.Game.Player player, AutomationConfig automationConfig)
		{
			if (automationConfig.OverrideHardCurrency != null)
			{
				player.Coins = automationConfig.OverrideHardCurrency.Value;
			}

			if (automationConfig.OverrideSoftCurrency != null)
			{
				player.Money = automationConfig.OverrideSoftCurrency.Value;
			}

			if (automationConfig.StartLevel != null)
			{
				GameService.ActivePlayer.Level = automationConfig.StartLevel.Value;
			}

			if (automationConfig.TutorialCompleted != null && automationConfig.TutorialCompleted.Value)
			{
				GameService.ActivePlayer.Tutorial.SetTutorialComplete(1, true);
			}
		}

		public void PauseAutomation(bool state)
		{
			if (simpleBehaveAutomation != null)
			{
				simpleBehaveAutomation.IsPaused = state;
			}
		}

		public SimpleBehaveAutomation simpleBehaveAutomation { get; set; }

		/// <summary>
		/// With cycling, a stored value of 2 makes this launch use configs with AutomationRun 2 and
		/// saves 3 for the next launch. Without cycling the run index stays 0 and the log is
		/// written back unchanged.
		/// </summary>
		private void InitializeAutomationLog()
		{
			if (File.Exists(AutomationLogPath))
			{
				var json = File.ReadAllText(AutomationLogPath);

				var automationLog = PackJson.ToObject<AutomationLog>(json);

				if (automationLog != null)
				{
					AutomationLog = automationLog;
				}
			}
			else if (AutomationLog == null)
			{
				AutomationLog = new AutomationLog();
			}


			if (GameAutomation.enableCycling)
			{
				currentAutomationRunIndex = AutomationLog.lastAutomationRun;
				AutomationLog.lastAutomationRun++;
			}

			string jsonOut = PackJson.ToJson(this.AutomationLog);

			File.WriteAllText(AutomationLogPath, jsonOut);
		}
	}
}
