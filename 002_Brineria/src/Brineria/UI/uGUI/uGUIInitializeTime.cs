/*
 * When a uGUI component initializes, numbered 0 to 3 with Manual last.
 */
using System.Runtime;

using BRARIMEX;

namespace Brineria.UI.uGUI
{
	public enum uGUIInitializeTime
	{
		Awake		= 0,
		Enable		= 1,
		Start		= 2,
		Manual		= 3
	}
}
