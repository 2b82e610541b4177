namespace Project.Game.L10n
{
	/// <summary>
	/// The game locale resolved from the device locale.
	/// </summary>
	public interface ILocaleService
	{
		string Locale { get; }
		BaseLocale BaseLocale { get; }
	}
}
