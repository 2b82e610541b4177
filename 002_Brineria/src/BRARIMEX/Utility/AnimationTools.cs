namespace BRARIMEX.Utility
{
	using UnityEngine;

	/// <summary>
	/// Animation tools.
	/// </summary>
	public class AnimationTools
	{
		#region Methods
		//=============================================================================================================
		
		//------
		// EaseIn
		//------
		/// <summary>
		/// Generates a simple linear animation from one setting to another using an ease-in.
		/// </summary>
		public static AnimationCurve EaseIn(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			// m = (y2-y1)/(x2-x1)
			var m = (valueEnd - valueStart) / (timeEnd - timeStart);

			// Zero tangent at the start and the straight-line slope at the end make the curve
			// start flat and speed up. Example: 0→0 to 2→10 gives m=5.
			var keys = new[]
			{
				new Keyframe(timeStart, valueStart, 0.0f, 0.0f),
				new Keyframe(timeEnd, valueEnd, m, 0.0f)
			};
			return new AnimationCurve(keys);
		}
		
		//------
		// EaseOut
		//------
		/// <summary>
		/// Generates a simple linear animation from one setting to another using an ease-out.
		/// </summary>
		public static AnimationCurve EaseOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			// m = (y2-y1)/(x2-x1)
			var m = (valueEnd - valueStart) / (timeEnd - timeStart);

			// The straight-line slope leaves the start key and the end key is flat, so the curve
			// slows into its end value.
			var keys = new []
			{
				new Keyframe(timeStart, valueStart, 0.0f, m),
				new Keyframe(timeEnd, valueEnd, 0.0f, 0.0f)
			};
			return new AnimationCurve(keys);
		}
		
		//=============================================================================================================
		#endregion //Methods
	}
}
