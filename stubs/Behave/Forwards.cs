// Stand-in for the Behave behaviour-tree runtime (Behave.Runtime).
namespace Behave.Runtime
{
	public delegate BehaveResult TickForward(Tree sender);

	public delegate void ResetForward(Tree sender);

	public delegate float GetForward(ICollection sender, int id);

	public delegate bool SetForward(ICollection sender, int id, float value);
}
