// Stand-in for the Kochava Unity SDK (attribution), plain: nothing is sent, no attribution ever arrives.
using System;
using UnityEngine;

public class Kochava : MonoBehaviour
{
	public enum KochSessionTracking
	{
		full
	}

	public string kochavaAppId;
	public string appCurrency;
	public bool requestAttribution;
	public KochSessionTracking sessionTracking;

	private static Action<string> attributionCallback;

	/// <summary>
	/// The attribution data received so far; empty, since no attribution server is reached.
	/// </summary>
	public static string AttributionDataStr
	{
		get { return string.Empty; }
	}

	public static void SetAttributionCallback(Action<string> callback)
	{
		attributionCallback = callback;
	}
}
