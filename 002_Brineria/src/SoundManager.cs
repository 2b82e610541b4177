using BRARIMEX.ServiceLocation;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and music by name. Nothing is audible here; with showLog on each
/// request is logged.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance { get; private set; }

	public bool showLog;

	protected bool soundEnabled = true;

	public bool Enabled
	{
		get { return soundEnabled; }
		set { soundEnabled = value; }
	}

	protected virtual void Awake()
	{
		Instance = this;
		Services.Bind<SoundManager>().ToConstant(this);
	}

	protected virtual void OnDestroy()
	{
		if (Instance == this) Instance = null;
	}

	public void PlaySound(string name)
	{
		PlaySound(name, 1f);
	}

	public void PlaySound(string name, float volume)
	{
		if (!soundEnabled || string.IsNullOrEmpty(name)) return;
		if (showLog) Debug.Log("Sound: " + name + " volume " + volume);
	}

	public bool TryPlayMusic(string name)
	{
		if (!soundEnabled || string.IsNullOrEmpty(name)) return false;
		if (showLog) Debug.Log("Music: " + name);
		return true;
	}
}
