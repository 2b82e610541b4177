/*
 * Action that does nothing; it only holds the sequence for its duration.
 */
using UnityEngine;

namespace CutScenePlayer
{
	public class Wait : CutSceneAction
	{
		public override void Play(CutSceneScript script, float time)
		{
		}
	}
}
