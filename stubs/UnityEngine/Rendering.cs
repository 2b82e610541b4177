// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1,
		TwoSided = 2,
		ShadowsOnly = 3
	}

	public enum GraphicsDeviceType
	{
		OpenGL2 = 0,
		Direct3D9 = 1,
		Direct3D11 = 2,
		Null = 4,
		OpenGLES2 = 8,
		OpenGLES3 = 11,
		Metal = 16,
		OpenGLCore = 17,
		Vulkan = 21
	}
}
