// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public enum PrimitiveType
	{
		Sphere,
		Capsule,
		Cylinder,
		Cube,
		Plane,
		Quad
	}
}
