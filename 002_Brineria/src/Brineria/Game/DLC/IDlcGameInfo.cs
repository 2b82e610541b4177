namespace Brineria.Game.DLC
{
	/// <summary>
	/// What the DLC index is matched against: platform, environment, version and user group.
	/// </summary>
	public interface IDlcGameInfo
	{
		string Platform { get; }
		DeployEnvironment Env { get; }
		SemVersion Version { get; }
		uint BuildTime { get; }
		int UserGroup { get; }
	}
}
