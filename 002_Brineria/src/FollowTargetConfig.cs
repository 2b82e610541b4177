using UnityEngine;

/// <summary>
/// Конфиг для камеры возвращения на какние-то объекты.
/// </summary>
[System.Serializable]
public class FollowTargetConfig 
{
	/// <summary>
	/// Distance limits for the camera when it returns to a target.
	/// </summary>
	public float minDistance = 20f;
	public float maxDistance = 100f;
}
