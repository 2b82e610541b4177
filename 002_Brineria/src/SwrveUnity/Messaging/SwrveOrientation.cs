/*
 * Orientation choices; Portrait is member zero and therefore the default value.
 */
namespace SwrveUnity.Messaging
{
	public enum SwrveOrientation
	{
		Portrait,
		Landscape,
		Both
	}
}
