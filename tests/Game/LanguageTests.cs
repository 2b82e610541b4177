/*
 * Tests locale resolution. A configurator holding ordered rules maps the device language, read by
 * PreciseLocaleProvider while the UI culture is swapped, to a configured locale. Other tests check
 * the faults that empty configurators and malformed tags report.
 */
using System.Globalization;
using Project.Game.L10n;
using Xunit;

namespace Brineria.Tests.Game
{
	public class LanguageTests
	{
		/// <summary>
		/// The rules are added in order. For example, fr-BE fails "fr-*-CA" and matches "fr", so it
		/// resolves to fr-FR, while sv-SE matches no rule and still resolves to en.
		/// </summary>
		static string ResolveDeviceLocale(CultureInfo device)
		{
			var configurator = new LocaleConfigurator();
			configurator.AddRange("fr-*-CA", "fr-CA");
			configurator.AddRange("fr", "fr-FR");
			configurator.AddRange("zh-Hant", "zh-CHT");
			configurator.AddRange("zh", "zh-CHS");
			configurator.AddRange("en", "en");

			// The thread's UI culture is restored in finally so that later tests keep it even when
			// an assertion throws.
			CultureInfo previous = CultureInfo.CurrentUICulture;
			CultureInfo.CurrentUICulture = device;
			try
			{
				BaseLocale locale;
				// The parse result is ignored here, and the locale goes to the configurator
				// however it was parsed.
				BaseLocale.TryParse(new PreciseLocaleProvider().LanguageID, out locale);

				string result;
				Assert.True(configurator.ResolveLocale(locale, out result).Truth);
				return result;
			}
			finally
			{
				CultureInfo.CurrentUICulture = previous;
			}
		}

		[Theory]
		[InlineData("fr-CA", "fr-CA")]
		[InlineData("fr-BE", "fr-FR")]
		[InlineData("zh-Hant-TW", "zh-CHT")]
		[InlineData("zh-Hans-CN", "zh-CHS")]
		[InlineData("sv-SE", "en")]
		public void DeviceLanguageResolvesToTheFirstMatchingRule(string device, string expected)
		{
			Assert.Equal(expected, ResolveDeviceLocale(new CultureInfo(device)));
		}

		[Fact]
		public void DeviceWithoutLocaleFallsBackToUsEnglish()
		{
			Assert.Equal("en", ResolveDeviceLocale(CultureInfo.InvariantCulture));
		}

		[Fact]
		public void ConfiguratorWithoutRulesReportsAFault()
		{
			string result;
			Assert.True(new LocaleConfigurator().ResolveLocale(new BaseLocale("en"), out result).Faulty);
		}

		[Theory]
		[InlineData("", 30001)]
		[InlineData("e-US", 30003)]
		[InlineData("english", 30011)]
		[InlineData("en-US-GB", 30021)]
		public void BadLocaleTagsReportTheirFault(string tag, int error)
		{
			BaseLocale result;
			// Each malformed tag has its own error code, which is read from the result TryParse
			// returns.
			Assert.Equal(error, BaseLocale.TryParse(tag, out result).error);
		}
	}
}
