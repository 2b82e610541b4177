/*
 * Holds a mutable language and country pair whose name is rebuilt on every change as "language" or
 * "language-country". An optional CultureInfo is attached at construction and cannot be changed
 * afterwards.
 */
using System.Globalization;

namespace Project.Game.Configuration
{
    public class Culture
    {
        private string _name;
        private string _countryCode;
        private string _languageCode;
        private CultureInfo _parentCulture;

        public Culture(string language, string country, CultureInfo parentCulture = null)
        {
            _countryCode = country;
            _languageCode = language;
            _parentCulture = parentCulture;
            UpdateName();
        }

        #region Get/Set

        public string Name
        {
            get { return _name; }
        }

        public string LanguageCode
        {
            get { return _languageCode; }
            set
            {
                _languageCode = value;
                UpdateName();
            }
        }

        public string CountryCode
        {
            get { return _countryCode; }
            set
            {
                _countryCode = value;
                UpdateName();
            }
        }

        public CultureInfo ParentCulture
        {
            get { return _parentCulture; }
        }

        #endregion

        /// <summary>
        /// Runs from the constructor and from both setters, so Name always matches the current
        /// codes. Example: "es" and "LA" give "es-LA". Only a null country drops the suffix; an
        /// empty country leaves a trailing dash.
        /// </summary>
        protected void UpdateName()
        {
            _name = _languageCode;
            if (_countryCode != null)
            {
                _name = _name + "-" + _countryCode;
            }
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
