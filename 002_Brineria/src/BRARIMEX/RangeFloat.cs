namespace BRARIMEX
{
	/// <summary>
	/// Range of floats.
	/// </summary>
	public struct RangeFloat
	{
		#region Fields
		/// <summary> Min. </summary>
		public float min;

		/// <summary> Max. </summary>
		public float max;
		#endregion


		#region Constructors
		/// <summary> Inits values. </summary>
		/// <param name="min"> Min. </param>
		/// <param name="max"> Max. </param>
		public RangeFloat( float min, float max )
		{
			this.min = min;
			this.max = max;
		}


		/// <summary> Inits range with only min values. </summary>
		/// <param name="min"> Min. </param>
		public static RangeFloat Min( float min )
		{
			// Max stays 0, so Min(5) gives [5;0] and IsValid is false.
			return new RangeFloat( min, 0 );
		}


		/// <summary> Inits range with only max values. </summary>
		/// <param name="max"> Max. </param>
		public static RangeFloat Max( float max )
		{
			return new RangeFloat( 0, max );
		}
		#endregion


		#region Properties
		/// <summary> Gets value indicating wether range is valid. </summary>
		public bool IsValid
		{
			get { return min <= max; }
		}


		/// <summary> Gets value indicating whether this range is point - consists of single value. </summary>
		public bool IsPoint
		{
			// Uses a 1e-06 tolerance instead of exact ==, unlike IsValid and Contains.
			get { return BRARIMEXMath.Approximately( min, max, 1e-06f ); }
		}


		/// <summary> Gets value indicating is range is empty: (0,0)? </summary>
		public bool IsEmpty
		{
			// Empty means both bounds are exactly 0, not that the range holds no values.
			get { return min == 0 && max == 0; }
		}


		/// <summary> Gets range width: max - min. </summary>
		public float Width
		{
			get { return max - min; }
		}
		#endregion


		#region Methods
		/// <summary> Gets value indicating whether this range contains given point. </summary>
		/// <param name="point"> Point. </param>
		/// <returns> <c>true</c> if range contains; otherwise, <c>false</c>. </returns>
		public bool Contains( int point )
		{
			// The int is widened to float. Both ends are inclusive, so [0;1] contains 0 and 1.
			return min <= point && max >= point;
		}


		/// <summary> Gets value indicating whether this range contains given point. </summary>
		/// <param name="point"> Point. </param>
		/// <returns> <c>true</c> if range contains; otherwise, <c>false</c>. </returns>
		public bool Contains( float point )
		{
			// Both ends are inclusive; no tolerance is applied at the bounds.
			return min <= point && max >= point;
		}


		/// <summary> Linear interpolation between the min and max using the t parameter. Returns value. </summary>
		/// <param name="t"> Interpolation factor [0...1]. </param>
		/// <returns> Interpolated value. </returns>
		public float Lerp( float t )
		{
			return BRARIMEXMath.Lerp( min, max, t );
		}
		#endregion


		#region Override default functions
		/// <summary> Returns string of form <c>[min;max]</c> </summary>
		/// <returns> A <see cref="System.String" /> that represents this instance. </returns>
		public override string ToString()
		{
			return "[" + min + ";" + max + "]";
		}
		#endregion
	}
}
