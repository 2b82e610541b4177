/*
 * Names two resource type codes as integer constants.
 */
namespace Brineria.Game
{
	public static class ResourceType
	{
		public const int Research = 6;
		public const int Stars = 9;
	}
}
