// Stand-in for the HockeyApp iOS plug-in (crash reporting), plain: keeps its settings, reports nothing.
using UnityEngine;

public class HockeyAppIOS : MonoBehaviour
{
	public string appID;
}
