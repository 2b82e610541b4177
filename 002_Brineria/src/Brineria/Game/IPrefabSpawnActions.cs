/*
 * Runs spawn actions on a GameObject as an IEnumerator, the form Unity coroutines use.
 */
using System.Collections;
using UnityEngine;

namespace Brineria.Game
{
	public interface IPrefabSpawnActions
	{
		IEnumerator Spawn(GameObject target);
	}
}
