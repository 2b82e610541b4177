// Stand-in for the PreciseLocale native plug-in.
using System;
using System.Globalization;

public static class PreciseLocale
{
	static CultureInfo Culture
	{
		get
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			if(string.IsNullOrEmpty(culture.Name)) throw new InvalidOperationException("The device reports no locale.");
			return culture;
		}
	}

	public static string GetLanguage()
	{
		return Culture.TwoLetterISOLanguageName;
	}

	public static string GetLanguageID()
	{
		return Culture.Name.Replace('-', '_');
	}

	public static string GetRegion()
	{
		CultureInfo culture = Culture;
		if(culture.IsNeutralCulture) throw new InvalidOperationException("The device locale has no region.");
		return new RegionInfo(culture.Name).TwoLetterISORegionName;
	}
}
