/*
 * Holds one shared, lazily created list of automation reporters and drives them in insertion
 * order. PrepareReports calls Prepare on each reporter, PrintOutput logs each report to the Unity
 * console, and ClearReporters empties the list. Initialize is not called on reporters here.
 */
using Project.Game.BehaveAutomation.Configs;

namespace Project.Game.BehaveAutomation
{
	public class BotReportManager
	{
        protected static BotReportManager mono;
        private readonly BRARIMEX.Collections.DynamicArray<IAutomationReporter> reporters;

		public BotReportManager()
		{
            reporters = new BRARIMEX.Collections.DynamicArray<IAutomationReporter>();
		}

		public static BotReportManager Mono
		{
			get
			{
				// Created on first access and reused after that.
				return mono ??(mono = new BotReportManager());
			}
		}

        public BRARIMEX.Collections.DynamicArray<IAutomationReporter> Reporters
        {
            get
            {
                return reporters;
            }
        }

        public void AddReporter(IAutomationReporter reporter)
        {
            Reporters.Add(reporter);
        }

        public void PrepareReports()
        {
            for (int i = 0; i < reporters.size; i++)
            {
                var reporter = reporters[i];
                reporter.Prepare();
            }
        }

        public void PrintOutput()
        {
            for(int i=0; i < Reporters.size; i++)
            {
                var reporter = Reporters[i];
                UnityEngine.Debug.Log(reporter.GetReport());
            }
        }

        public void ClearReporters()
        {
            reporters.Clear();
        }
	}
}
