/*
 * A vector tween whose Lerp blends each Euler component along the shorter arc rather than
 * linearly.
 */
using System;
using UnityEngine;

namespace Brineria.Motion
{
	[Serializable]
	public class EulerTween : VectorTween
	{
		
		
		public override Vector3 Lerp ( Vector3 x, Vector3 y, float t )
		{
			for ( int i = 0; i < 3; ++i )
				x [ i ] = Tween.LerpAngle ( x [ i ], y [ i ], t );
			return x;
		}
	}
}
