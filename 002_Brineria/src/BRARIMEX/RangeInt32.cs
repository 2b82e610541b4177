namespace BRARIMEX
{
	/// <summary>
	/// Range of integer numbers.
	/// </summary>
	public struct RangeInt32 
	{
		#region Fields
		/// <summary> Min. </summary>
		public int min;
		
		/// <summary> Max. </summary>
		public int max;
		#endregion


		#region Constructors
		/// <summary> Inits values. </summary>
		/// <param name="min"> Min. </param>
		/// <param name="max"> Max. </param>
		public RangeInt32( int min, int max )
		{
			this.min = min;
			this.max = max;
		}


		/// <summary> Inits range with only min values. </summary>
		/// <param name="min"> Min. </param>
		public static RangeInt32 Min( int min )
		{
			// Max stays 0, so Min(5) gives [5;0], which is not valid.
			return new RangeInt32( min, 0 );
		}


		/// <summary> Inits range with only max values. </summary>
		/// <param name="max"> Max. </param>
		public static RangeInt32 Max( int max )
		{
			return new RangeInt32( 0, max );
		}
		#endregion


		#region Properties
		/// <summary> Gets value indicating wether range is valid. </summary>
		public bool IsValid
		{
			get{ return min <= max; }
		}


		/// <summary> Gets value indicating whether this range is point - consists of single value. </summary>
		public bool IsPoint
		{
			get { return min == max; }
		}


		/// <summary> Gets value indicating is range is empty: (0,0)? </summary>
		public bool IsEmpty
		{
			get { return min == 0 && max == 0; }
		}


		/// <summary> Gets range width: max - min. </summary>
		public int Width
		{
			// Width is max - min, not the number of values: [2;5] has width 3 but holds four
			// integers. It wraps for extreme bounds, e.g. [int.MinValue;int.MaxValue] gives -1.
			get { return max - min; }
		}
		#endregion


		#region Methods
		/// <summary> Gets value indicating whether this range contains given value. </summary>
		/// <param name="value"> Point. </param>
		/// <returns> <c>true</c> if range contains; otherwise, <c>false</c>. </returns>
		public bool Contains( int value )
		{
			return min <= value && max >= value;
		}


		/// <summary> Gets value indicating whether this range contains given value. </summary>
		/// <param name="value"> Point. </param>
		/// <returns> <c>true</c> if range contains; otherwise, <c>false</c>. </returns>
		public bool Contains( float value )
		{
			// The int bounds are compared with a float, so [1;3] contains 2.5.
			return min <= value && max >= value;
		}


		/// <summary> Linear interpolation between the min and max using the t parameter. Returns value. </summary>
		/// <param name="t"> Interpolation factor [0...1]. </param>
		/// <returns> Interpolated value. </returns>
		public int Lerp( float t )
		{
			// The result is an integer from BRARIMEXMath.Lerp; Lerpf keeps the fraction.
			return BRARIMEXMath.Lerp( min, max, t );
		}

		
		/// <summary> Linear interpolation between the min and max using the t parameter. Returns value. </summary>
		/// <param name="t"> Interpolation factor [0...1]. </param>
		/// <returns> Interpolated value. </returns>
		public float Lerpf( float t )
		{
			return BRARIMEXMath.Lerp( (float)min, (float)max, t );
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
