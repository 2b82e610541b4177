/*
 * Reads or writes a whole text file as one string by forwarding straight to System.IO.File.
 */
using System.IO;

namespace BRARIMEX.Unity.Compatibility {
	
	public class UnityFile {
		public static void WriteAllText(string path, string contents) {
			global::System.IO.File.WriteAllText(path, contents);
		}
		
		public static string ReadAllText(string path) {
			return global::System.IO.File.ReadAllText(path);
		}
	}
}
