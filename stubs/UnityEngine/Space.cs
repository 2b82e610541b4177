// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}
}
