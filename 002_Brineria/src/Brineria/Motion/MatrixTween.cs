/*
 * A tween of a 4x4 matrix: Lerp and Subtract work on each of the sixteen elements on its own, with
 * no split into rotation or scale.
 */
using System;
using UnityEngine;

namespace Brineria.Motion
{
	[Serializable]
	public class MatrixTween : ValueTween<Matrix4x4>
	{
		
		
		public override Matrix4x4 Lerp ( Matrix4x4 x, Matrix4x4 y, float t )
		{
			for ( int i = 0; i < 16; ++i )
				x [ i ] = Tween.Lerp ( x [ i ], y [ i ], t );
			return x;
		}
		
		
		protected override Matrix4x4 Subtract ( Matrix4x4 x, Matrix4x4 y )
		{
			for ( int i = 0; i < 16; ++i )
				x [ i ] -= y [ i ];
			return x;
		}
	}
}
