using System.IO;

namespace Brineria.Game
{
	/// <summary>
	/// Platform activity queries.
	/// </summary>
	public interface INativeActivity
	{
		bool IsRestrictedBrowserProfile { get; }
		bool IsGuidedAcccess { get; }

		/// <summary>
		/// Free bytes on the drive that holds path; platforms with their own query replace it.
		/// </summary>
		long GetAvailableSpace(string path)
		{
			return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).AvailableFreeSpace;
		}
	}
}
