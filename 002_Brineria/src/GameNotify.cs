using UnityEngine;

/// <summary>
/// Short notices for the player, shown per channel for a while; here they go to the log. An empty
/// message clears the channel and shows nothing.
/// </summary>
public static class GameNotify
{
	public const string DefaultChannel = "Default";
	public const float DefaultDuration = 2f;

	public static void Display(string message)
	{
		Display(message, DefaultDuration, null);
	}

	public static void Display(string message, string channel)
	{
		Display(message, DefaultDuration, channel);
	}

	public static void Display(string message, float duration, string channel = null)
	{
		if (string.IsNullOrEmpty(message) || duration <= 0f) return;
		Debug.Log("[" + (channel ?? DefaultChannel) + "] " + message);
	}
}
