/*
 * Supplies language, language ID and region from PreciseLocale and logs each read. An exception
 * from PreciseLocale is logged and a fixed default is returned instead, so a failing call still
 * yields a value.
 */
using UnityEngine;
using BRARIMEX.ServiceLocation;

namespace Project.Game.L10n
{
    public class PreciseLocaleProvider : ILocaleProvider
    {
        public string Language
        {
            get
            {
                // Each read logs on entry and exit, so the log shows the value used.
                Debug.Log("PreciseLocaleProvider::Language begin");
                // Returned unchanged if GetLanguage throws.
                string language = "US";
                try
                {
                    language = PreciseLocale.GetLanguage();
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.ToString());
                    Debug.Log("PreciseLocaleProvider::LanguageID exception, replace Language for " + language);
                }
                Debug.Log("PreciseLocaleProvider::Language end, lang = " + language);
                return language;
            }
        }

        public string LanguageID
        {
            get
            {
                Debug.Log("PreciseLocaleProvider::LanguageID begin");
                // The fallback language ID uses an underscore, not a hyphen.
                string languageID = "EN_US";
                // Catching every exception keeps a failure in PreciseLocale from reaching whoever
                // reads the property.
                try
                {
                    languageID = PreciseLocale.GetLanguageID();
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.ToString());
                    Debug.Log("PreciseLocaleProvider::LanguageID exception, replace langID for " + languageID);
                }
                Debug.Log("PreciseLocaleProvider::LanguageID end, langID = " + languageID);
                return languageID;
            }
        }

        public string Region
        {
            get
            {
                Debug.Log("PreciseLocaleProvider::GetRegion begin");
                // The default region is kept when GetRegion throws.
                string region = "US";
                try
                {
                    region = PreciseLocale.GetRegion();
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.ToString());
                    Debug.Log("PreciseLocaleProvider::GetRegion exception, replace Region for " + region);
                }
                Debug.Log("PreciseLocaleProvider::GetRegion end, region = " + region);
                return region;
            }
        }
    }
}
