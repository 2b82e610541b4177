/// <summary>
/// Three kinds of format entry: empty, text and parameter.
/// </summary>
public enum FormatEntryType
{
	Empty,
	Text,
	Parameter
}
