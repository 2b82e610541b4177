namespace Project.Game.L10n
{
    /// <summary>
    /// The device's language and region as the platform reports them.
    /// </summary>
    public interface ILocaleProvider
    {
        string Language { get; }
        string LanguageID { get; }
        string Region { get; }
    }
}
