/*
 * Wires the report service in through injection and, at quit, tells it to submit its reports.
 * Report types named in the startup automation config are switched on by a DEBUG-only initializer.
 */
using ICSharpCode.SharpZipLib.Zip;
using Brineria.Game;
using Brineria.Game.Automation;
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;
using System.Diagnostics;

namespace Project.Game.Automation
{
	public class AutomationAnalyticsController : IInjectable, IEventInjection, IInitializingService
	{
		protected AutomationReportService automationReportService;

		public void Inject(IContext context)
		{
			context.AutoWire(ref automationReportService);
		}

		public void InjectEvents(IEventDispatcher dispatcher)
		{
		}

		/// <summary>
		/// Conditional means calls to this method are removed unless DEBUG is defined; a missing
		/// service leaves everything off.
		/// </summary>
		[Conditional("DEBUG")]
		private void InitializeAutomationAnalytics()
		{
			if(automationReportService == null)
				return;

			Brineria.Runtime.Main.OnQuiting += OnQuiting;

			var config = GameStartup.Config.Automation;
			// Each config name turns on one report type, and the quit hook is subscribed before
			// any of them.
			if(config.HasReportType("ELVOFEN-FTUE"))
				automationReportService.TrackReportType(AutomationReportType.CyteraFtue);
			if(config.HasReportType("EXCEPTIONS"))
				automationReportService.TrackReportType(AutomationReportType.Exceptions);
			if(config.HasReportType("ERRORS"))
				automationReportService.TrackReportType(AutomationReportType.Errors);
		}

		private void OnQuiting()
		{
			if(automationReportService != null)
				automationReportService.SubmitReports();
		}
		
		public void AfterPropertiesSet(IContext context)
		{

		}
	}
}
