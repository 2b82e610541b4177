namespace Brineria.Game.ResourceSystem
{
	/// <summary>
	/// Player build targets, numbered as the engine's build targets are.
	/// </summary>
	public enum ResourceBuildTarget
	{
		StandaloneOSXUniversal = 2,
		StandaloneOSXIntel = 4,
		StandaloneWindows = 5,
		iOS = 9,
		Android = 13,
		StandaloneWindows64 = 19,
		WebGL = 20,
		StandaloneOSXIntel64 = 27,
	}
}
