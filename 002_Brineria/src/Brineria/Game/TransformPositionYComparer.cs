/*
 * Orders transforms by world-space y position so lower transforms sort first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Brineria.Game
{
	public class TransformPositionYComparer : IComparer<Transform>
	{
		public int Compare(Transform x, Transform y)
		{
			return x.position.y < y.position.y ? -1 : 1;
		}
	}
}
