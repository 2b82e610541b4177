/// <summary>
/// Three two-member enums for notification action behavior, context and activation mode; each
/// member has an explicit value of 0 or 1, so the numbers stay fixed if members are reordered.
/// </summary>
public enum UIUserNotificationActionBehavior
{
	UIUserNotificationActionBehaviorDefault = 0,
	UIUserNotificationActionBehaviorTextInput = 1,
}

public enum UIUserNotificationActionContext
{
	UIUserNotificationActionContextDefault = 0,
	UIUserNotificationActionContextMinimal = 1,
}

public enum UIUserNotificationActivationMode
{
	UIUserNotificationActivationModeForeground = 0,
	UIUserNotificationActivationModeBackground = 1,
}
