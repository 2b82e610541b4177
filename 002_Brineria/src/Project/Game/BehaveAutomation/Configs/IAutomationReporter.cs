/*
 * Initializable reporter offering Prepare, a named text report, a success flag and writing to a
 * file.
 */
namespace Project.Game.BehaveAutomation.Configs
{
	public interface IAutomationReporter : IInizializable
	{
		void Prepare();
		string ReportName { get; }
		string GetReport();
		bool Success { get; }
		bool WriteToFile(string path);
	}
}
