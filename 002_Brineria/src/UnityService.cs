using UnityEngine;

/// <summary>
/// A bare behaviour kept across scenes, for code that is not a component to run coroutines on.
/// </summary>
public class UnityService : MonoBehaviour
{
	static UnityService defaultService;

	public static UnityService Default
	{
		get { return defaultService != null ? defaultService : (defaultService = Create("[UnityService]")); }
	}

	public static UnityService Create(string name)
	{
		var gameObject = new GameObject(name);
		Object.DontDestroyOnLoad(gameObject);
		return gameObject.AddComponent<UnityService>();
	}
}
