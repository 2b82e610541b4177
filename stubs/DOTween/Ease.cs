// Stand-in for DOTween (Demigiant), tweens advanced by the frame loop.
namespace DG.Tweening
{
	public enum Ease
	{
		Linear,
		OutQuad
	}
}
