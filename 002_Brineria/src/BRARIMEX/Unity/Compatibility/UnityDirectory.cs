/*
 * Forwards a file search unchanged to System.IO.Directory.GetFiles, returning its matching paths.
 */
using System.IO;

namespace BRARIMEX.Unity.Compatibility {
	
	public class UnityDirectory {
		public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption) {
			return global::System.IO.Directory.GetFiles(path, searchPattern, searchOption);
		}
	}
}
