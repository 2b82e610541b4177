// Stand-in for DOTween (Demigiant), tweens advanced by the frame loop.
namespace DG.Tweening
{
	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T value);

	public delegate void TweenCallback();
}
