/*
 * Sequential-layout pair of strings holding a hint's title and its description.
 */
using System.Runtime.InteropServices;


namespace Brineria.Game.UI.uGUI.Elements
{
	[StructLayout(LayoutKind.Sequential)]
	public struct StringHintData
	{
		public string title;
		public string description;
	}
}
