/*
 * Picks between a mobile and a standard quality level.
 */
namespace AmplifyColor
{
	public enum Quality
	{
		Mobile,
		Standard
	}
}
