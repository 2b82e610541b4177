using UnityEngine;

/// <summary>
/// On-screen frame statistics, drawn while ShowStats is set.
/// </summary>
public class Stats : MonoBehaviour
{
	public static Stats Instance { get; private set; }

	public bool ShowStats;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	private void OnGUI()
	{
		if (!ShowStats || Time.deltaTime <= 0f)
			return;

		GUILayout.Label(string.Format("{0:0.} fps ({1:0.0} ms)", 1f / Time.deltaTime, Time.deltaTime * 1000f));
	}
}
