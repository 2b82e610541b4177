/*
 * A tween of a Vector3 that blends each component linearly and subtracts with the vector operator;
 * EulerTween builds on it.
 */
using System;
using UnityEngine;

namespace Brineria.Motion
{
	[Serializable]
	public class VectorTween : ValueTween<Vector3>
	{
		
		
		public override Vector3 Lerp ( Vector3 x, Vector3 y, float t )
		{
			for ( int i = 0; i < 3; ++i )
				x [ i ] = Tween.Lerp ( x [ i ], y [ i ], t );
			return x;
		}
		
		
		protected override Vector3 Subtract ( Vector3 x, Vector3 y )
		{
			return x - y;
		}
	}
}
