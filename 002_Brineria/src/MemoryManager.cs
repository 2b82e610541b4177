using UnityEngine;

using Brineria;

public class MemoryManager : MonoBehaviour
{
	public void OnReceiveMemoryWarning(string message)
	{
		// Unloads unused assets, then forces several collections to free memory at once.
		Debug.Log (this + ": RECEIVED LOW MEMORY WARNING!");

		//manually unload assets to reduce memory at end of frame when GC runs.
		Resources.UnloadUnusedAssets ();

		//manual gc help to reduce additional delay
		for (int i = 0; i < 5; i++)
		{
			System.GC.Collect ();
		}
	}
}
