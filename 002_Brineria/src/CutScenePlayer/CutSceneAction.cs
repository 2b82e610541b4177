/*
 * Base for cut-scene steps; CutSceneScript moves on once duration has passed.
 */
using UnityEngine;

namespace CutScenePlayer
{
	public abstract class CutSceneAction : MonoBehaviour 
	{
		public float duration = 0;

		public abstract void Play(CutSceneScript script, float time);
		
	}
}
