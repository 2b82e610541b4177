public enum FormatEntryType : byte
{
	Empty = 0,
	Text = 1,
	Parameter = 2
}
