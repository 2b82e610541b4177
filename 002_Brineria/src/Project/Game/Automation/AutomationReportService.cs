/*
 * Collects automation diagnostics and writes them as report files under a "reports" folder.
 * TrackReportType switches on collection for each report type: analytic event history for the FTUE
 * type, and Unity log messages and unhandled exceptions for the exception and error types.
 * SubmitReports then produces summary and verbose outputs for each requested type. The FTUE report
 * checks the analytic history against a named route section.
 */
using Brineria.Analytics;
using Brineria.Game;
using Brineria.Game.Automation;
using Brineria.MVCS.Routing;
using System.IO;
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Project.Game.Automation
{
	public class AutomationReportService : IService
	{
		protected bool trackLogs, trackAnalyticEvents, trackUnhandledExceptions;
		protected readonly AutomationLogReport logs;
		protected readonly AnalyticEventHistory analyticsHistory;
		protected readonly System.Collections.Generic.HashSet<AutomationReportType> reportTypes;

		public AutomationReportService()
		{
			logs = new AutomationLogReport
			{
				 outputDirectory = GetOutputDirectoryPath(),
				 outputFile = "logs",
			};

			analyticsHistory = new AnalyticEventHistory();
			reportTypes = new System.Collections.Generic.HashSet<AutomationReportType>(EnumComparer<AutomationReportType>.Default);
		}
		
		#region Watchers
		
		public void TrackReportType(AutomationReportType reportType)
		{
			// HashSet.Add returns false for a type already requested, so repeat calls change
			// nothing.
			if(!reportTypes.Add(reportType))
				return;

			switch(reportType)
			{
				case AutomationReportType.CyteraFtue:
					trackAnalyticEvents = true;
					break;

				case AutomationReportType.Exceptions:
					if(!trackUnhandledExceptions)
                        System.AppDomain.CurrentDomain.UnhandledException += logs.TrackUnhandled;

					// trackLogs guards the shared log subscription: requesting Errors and then
					// Exceptions subscribes logs.Track once and tracks Error, Assert and
					// Exception.
					if(!trackLogs)
                        Application.logMessageReceived += logs.Track;

					// Set after the checks above, so each handler is added at most once.
					trackLogs = trackUnhandledExceptions = true;
					logs.TrackLogType(LogType.Exception);
					break;

				case AutomationReportType.Errors:
					if(!trackLogs)
                        Application.logMessageReceived += logs.Track;

					trackLogs = true;
					logs.TrackLogType(LogType.Error);
					logs.TrackLogType(LogType.Assert);
					break;
			}
		}
		
		public void TrackEvent(AnalyticEvent e, IRouteValues attributes)
		{
			// Only events that arrive after the FTUE type is requested are kept.
			if(trackAnalyticEvents)
				analyticsHistory.Track(e);
		}
		
		#endregion
		
		#region Reporting
		
		public void SubmitReports()
		{
			if(reportTypes.Contains(AutomationReportType.CyteraFtue))
				SubmitCyteraFtueReport();

			// separated for clarity
			if(reportTypes.Contains(AutomationReportType.Errors) || reportTypes.Contains(AutomationReportType.Exceptions))
				SubmitLogReport();
		}
		
		protected void SubmitCyteraFtueReport()
		{
			var report = GenerateCyteraFtueReport();
			// Summary and Verbose flags are combined, so both levels are generated for every
			// output type.
			report.GenerateReportsForEachVerbosity(ReportOutputType.All, ReportVerbosityType.Summary | ReportVerbosityType.Verbose);
		}
		
		protected void SubmitLogReport()
		{
			logs.GenerateReportsForEachVerbosity(ReportOutputType.All, ReportVerbosityType.Summary | ReportVerbosityType.Verbose);
		}
		
		protected AutomationRouteSectionReport GenerateReportBySection(RouteSection section, RouteSectionReportOptions options = null)
		{
			// Thrown when the route is not found, for example when the route lookup in
			// GenerateCyteraFtueReport returns null.
			if(section == null)
				throw new System.ArgumentNullException(nameof(section));

			if(options == null)
				options = RouteSectionReportOptions.Default;
			
			// The section is checked against the analytic history recorded so far, and the output
			// file is named after the section.
			var report = new AutomationRouteSectionReport(section, options);
			report.Process(analyticsHistory);
			report.outputDirectory = GetOutputDirectoryPath();
			report.outputFile = section.name;
			return report;
		}
		
		protected AutomationRouteSectionReport GenerateCyteraFtueReport()
		{
			var section = GameData.Routes.Find("cytera-analytics-ftue");
			var options = new RouteSectionReportOptions
			{
				 exactMatchCount = 1,
				 validateOrder = true,
			};
			return GenerateReportBySection(section, options);
		}
		
		#endregion
		
		#region Generic Utilities
		
		protected void Clear()
		{
			logs.Clear();
			analyticsHistory.Clear(); // important to prevent a memory leak, just like the editor console
		}
		
		protected void WriteToFile(string filename, MemoryWriter contents)
		{
			var path = GetReportPath(filename);
			var directory = Path.GetDirectoryName(path);
			// Missing folders are created first, because File.Open and File.WriteAllText do not
			// create directories.
			if(!Directory.Exists(directory))
				Directory.CreateDirectory(directory);

			// FileMode.Create truncates any existing file, so each write replaces the previous
			// report.
			using(var file = File.Open(path, FileMode.Create))
				contents.WriteTo(file);
		}

		protected void WriteToFile(string filename, string contents)
		{
			var path = GetReportPath(filename);
			var directory = Path.GetDirectoryName(path);
			if(!Directory.Exists(directory))
				Directory.CreateDirectory(directory);

			File.WriteAllText(path, contents);
		}
		
		protected string GetReportPath(string filename)
		{
			string path = GetOutputDirectoryPath();
			path = Path.Combine(path, filename);
			return path;
		}
		
		protected static string GetAppPath()
		{
			if(Application.isEditor)
			{
				return Path.GetDirectoryName(Application.dataPath); // goes one directory up from Assets/ to get to game/
			}
			else
			{
				return Application.persistentDataPath;
			}
		}

		protected static string GetOutputDirectoryPath()
		{
			string path = GetAppPath();
			// Reports go to "<app path>/reports": the project folder in the editor, or
			// persistentDataPath in a build.
			return Path.Combine(path, "reports");
		}
		#endregion
	}
}
