/*
 * Groups camera key sensitivities, follow distance and quality settings for the debug window's
 * video mode.
 */
using UnityEngine;

public partial class DebugWindowContent : MonoBehaviour
{
    struct VideoModeState
	{
		public int moveKeySens;
		public int rotateKeySens;
		public float followTargetMinDistance;
		public float shadowDistance;
		public float lodBias;
		public int qualityLevel;
	}
}
