/*
 * A tween of a single float that blends linearly, with Subtract supplying the change between
 * steps.
 */
using System;

namespace Brineria.Motion
{
	[Serializable]
	public class FloatTween : ValueTween<float>
	{
		
		
		public override float Lerp ( float x, float y, float t )
		{
			return Tween.Lerp ( x, y, t );
		}
		
		
		protected override float Subtract ( float x, float y )
		{
			return x - y;
		}
	}
}
