/*
 * Pairs an AnimationCurve with a display name. By default the curve eases in and out from (0,0) to
 * (1,1) and is named "Animation Curve". Implicit conversions let the pair be used wherever a bare
 * curve is expected, and the other way round.
 */
using System;
using UnityEngine;


namespace Brineria.Motion
{
	[Serializable]
	public class NameAnimationCurve
	{
		public string name;
		public AnimationCurve curve;
		
		
		
		public NameAnimationCurve () : this ( AnimationCurve.EaseInOut ( 0, 0, 1, 1 ) ) { }
		public NameAnimationCurve ( AnimationCurve curve ) : this ( "Animation Curve", curve ) { }
		public NameAnimationCurve ( string name, AnimationCurve curve )
		{
			this.name = name;
			this.curve = curve;
		}
		
		
		
		public static implicit operator AnimationCurve ( NameAnimationCurve value )
		{
			return value.curve;
		}
		
		
		public static implicit operator NameAnimationCurve ( AnimationCurve value )
		{
			return new NameAnimationCurve ( value );
		}
	}
}
