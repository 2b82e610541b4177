namespace Project.Game.L10n.IANA
{
	/// <summary>
	/// The kinds of IANA language subtag registry records.
	/// </summary>
	public enum IanaType
	{
		Language,
		ExtLang,
		Script,
		Region,
		Variant,
		Grandfathered,
		Redundant
	}
}
