/*
 * Contract exposing a settable transparency plus a flag telling whether fading is allowed.
 */
namespace BRARIMEX.UI
{
	public interface ICanFade
	{
		bool CanFade { get; }
		float Transparency { get; set; }
	}
}
