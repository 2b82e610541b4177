using System;

namespace BRARIMEX
{
	/// <summary>
	/// [Super generic]. Range of arbitrary enumeration.
	/// </summary>
	/// <typeparam name="T">Any comparable enumeration.</typeparam>
	public struct Range<T>
		where T : struct, IComparable<T>
	{
		#region Fields
		/// <summary> Min. </summary>
		public T min;


		/// <summary> Max. </summary>
		public T max;
		#endregion


		#region Constructors
		/// <summary> Inits values. </summary>
		/// <param name="min"> Min. </param>
		/// <param name="max"> Max. </param>
		public Range( T min, T max )
		{
			this.min = min;
			this.max = max;
		}


		/// <summary> Inits range with only min values. </summary>
		/// <param name="min"> Min. </param>
		public static Range<T> Min( T min )
		{
			// The other bound is default(T), so Min(5) for int gives [5;0], and IsValid reports
			// false for it.
			return new Range<T>( min, default( T ) );
		}


		/// <summary> Inits range with only max values. </summary>
		/// <param name="max"> Max. </param>
		public static Range<T> Max( T max )
		{
			return new Range<T>( default( T ), max );
		}
		#endregion


		#region Properties
		/// <summary> Gets value indicating wether range is valid. </summary>
		public bool IsValid
		{
			// Valid when min is not above max, so a point range [3;3] is valid.
			get { return min.CompareTo( max ) <= 0; }
		}


		/// <summary> Gets value indicating whether this range is point - consists of single value. </summary>
		public bool IsPoint
		{
			get { return min.CompareTo( max ) == 0; }
		}


		/// <summary> Gets value indicating is range is empty: (0,0)? </summary>
		public bool IsEmpty
		{
			// Empty means both bounds equal default(T), not that the range holds no values.
			get { return min.CompareTo( default( T ) ) == 0 && max.CompareTo( default( T ) ) == 0; }
		}


		/// <summary> Gets range width: max - min. </summary>
		public T Width
		{
			get { return Calculator<T>.Default.Diff( max, min ); }
		}
		#endregion


		#region Methods
		/// <summary> Gets value indicating whether this range contains given point. </summary>
		/// <param name="point"> Point. </param>
		/// <returns> <c>true</c> if range contains; otherwise, <c>false</c>. </returns>
		public bool Contains( T point )
		{
			// Both ends are inclusive: [1;3] contains both 1 and 3.
			return min.CompareTo( point ) <= 0 && max.CompareTo( point ) >= 0;
		}


		/// <summary> Linear interpolation between the min and max using the t parameter. Returns value. </summary>
		/// <param name="t"> Interpolation factor [0...1]. </param>
		/// <returns> Interpolated value. </returns>
		public T Lerp( float t )
		{
			// Computes min + (max - min) * t through Calculator<T>, e.g. [0;10] with t = 0.5 gives
			// 5.
			var c = Calculator<T>.Default;
			return c.Sum( min, c.Factor( c.Diff( max, min ), t ) );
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
