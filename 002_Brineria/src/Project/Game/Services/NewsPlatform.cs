namespace Project.Game.Services
{
	/// <summary>
	/// The platform a news entry is meant for, as numbered in the news config.
	/// </summary>
	public enum NewsPlatform
	{
		Any = 0,
		Android,
		iOS,
		Facebook,
		MacOS,
		Windows7,
		StandAlone,
		Windows8,
		WindowsPhone,
		Amazon,
		GoogleChrome,
		Samsung
	}
}
