namespace BelroRa.Water
{
	/// <summary>
	/// Describes available water wave types and their coupling with shader passes.
	/// </summary>
	public enum WaterWavesMode
	{
		/// <summary>
		/// Allows combining gerstner and slope wave types in all water shader passes.
		/// </summary>
		AllowAll = 0,

		/// <summary>
		/// Allows combining gerstner and slope wave types only in geometry based shader passes.
		/// </summary>
		AllowSlopeFFT = 1,

		/// <summary>
		/// Disallows using Slope FFT waves.
		/// </summary>
		AllowGerstner = 2,

		/// <summary>
		/// Forces non-geometry based wave types.
		/// </summary>
		DisallowAll = 3
	}
}
