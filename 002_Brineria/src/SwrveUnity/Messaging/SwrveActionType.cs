/*
 * Button action kinds; Install is member zero and therefore the default value.
 */
namespace SwrveUnity.Messaging
{
	public enum SwrveActionType
	{
		Install,
		Dismiss,
		Custom
	}
}
