namespace BRARIMEX.UI
{
	/// <summary>
	/// Target resolution of assets used in the game.  This will differ from the display
	/// resolution, as pretty much every mobile device runs with a higher resolution than
	/// the assets used in the game.  Examples, any Android device or iOS not running @1x.
	///
	/// This is by design for now, such that we use larger font scales than what the display
	/// is running at.  This is indirectly determined by the UI scalar, but this can be used
	/// manually as well to determine font scale.
	/// </summary>
	public enum ResolutionScale
	{
		/// <summary>
		/// None is zero so an unset scale is told apart from LDPI; the others rise with density, so
		/// comparing by value orders them.
		/// </summary>
		None = 0,
		LDPI = 1,
		MDPI = 2,
		HDPI = 3,
		XHDPI = 4,
		XXHDPI = 5,
		XXXHDPI = 6
	}
}
