
/*
 * Holds tutorial ID constants; PlayerTutorial checks Primary.
 */
namespace Brineria.Game
{
	public static class PlayerTutorialID
	{
		public static readonly int Primary = 1;
	}
}
