/*
 * Turns the language ID reported by the injected ILocaleProvider into one of a fixed set of locale
 * strings. Inject must supply the provider and AfterPropertiesSet must build the configurator
 * before either property is read. Both properties parse the provider's value again on every read.
 */
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;

namespace Project.Game.L10n
{
	public class LocaleService : IInjectable, IInitializingService, ILocaleService
	{
		protected ILocaleProvider provider;
		protected LocaleConfigurator configurator;

		public string Locale
		{
			get
			{
				BaseLocale providerLocale;
				BaseLocale.TryParse(provider.LanguageID, out providerLocale);

				string locale;
				configurator.ResolveLocale(providerLocale, out locale);

				return locale;
			}
		}

		public BaseLocale BaseLocale
		{
			get
			{
				BaseLocale providerLocale;
				BaseLocale.TryParse(provider.LanguageID, out providerLocale);

				BaseLocale result;
				configurator.ResolveLocale(providerLocale, out result);

				return result;
			}
		}

		public void Inject(IContext context)
		{
			context.AutoWire(ref provider);
		}
	
		public void AfterPropertiesSet(IContext context)
		{
			SetupConfigurator();
		}

		/// <summary>
		/// Order matters because the first matching range wins: "fr-*-CA" must come before "fr".
		/// "en", added last, is also the fallback for locales that nothing matches. A zh-Hans-HK
		/// locale hits "zh-Hans" before "zh-*-HK" and gets zh-CHS.
		/// </summary>
		protected void SetupConfigurator()
		{
			configurator = new LocaleConfigurator();
			
			configurator.AddRange("it"     , "it-IT");
			configurator.AddRange("ru"     , "ru-RU");
			configurator.AddRange("de"     , "de-DE");
			configurator.AddRange("ja"     , "ja-JA");
			configurator.AddRange("ko"     , "ko-KO");
			configurator.AddRange("fr-*-CA", "fr-CA");
			configurator.AddRange("fr"     , "fr-FR");
			configurator.AddRange("pt-*-BR", "pt-BR");
			configurator.AddRange("pt"     , "pt-PT");
			configurator.AddRange("es-*-ES", "es-ES");
			configurator.AddRange("es"     , "es-LA");
			configurator.AddRange("zh-Hans", "zh-CHS");
			configurator.AddRange("zh-*-HK", "zh-HK");
			configurator.AddRange("zh-Hant", "zh-CHT");
			configurator.AddRange("zh-*-CHT", "zh-CHT");
			configurator.AddRange("zh-*-MO", "zh-CHT");
			configurator.AddRange("zh-*-TW", "zh-CHT");
			configurator.AddRange("zh"     , "zh-CHS");
			configurator.AddRange("en"     , "en");
		}
	}
}
