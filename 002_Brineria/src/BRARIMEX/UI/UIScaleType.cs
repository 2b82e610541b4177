/*
 * Three UI scaling choices; with no explicit values they are numbered 0, 1 and 2.
 */
namespace BRARIMEX.UI
{
	public enum UIScaleType
	{
		PixelPerfect,
		FixedSize,
		FixedSizeOnMobiles
	}
}
