/*
 * A locale pattern matched part by part against BaseLocale, where "*" accepts any value. Parts are
 * normalized and interned the same way as in BaseLocale, so matching compares strings with the
 * same casing. A null part, unlike "*", matches only a locale whose part is empty. Parse reads a
 * pattern from a string, and ToString writes one back.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;

namespace Project.Game.L10n
{
	public struct LocaleRange
	{
		private static readonly TextPiece WILDCARD = "*";

		public static readonly LocaleRange ANY = new LocaleRange("*", "*", "*", "*");
		public static readonly LocaleRange NONE = new LocaleRange(null, null, null, null);

		public string language;
		public string script;
		public string region;
		public string variant;

		/// <summary>
		/// Sets script and variant to "*", so only language and region are checked.
		/// </summary>
		public LocaleRange(string language, string region):this(language, "*", region, "*")
		{
		}
		
		/// <param name="language">Two-letter code (ISO 639-1) representing a language </param>
		/// <param name="script">Four-letter code (ISO 15924), representing a script </param>
		/// <param name="region">Two-letter code (ISO 3166-1), representing a country or region</param>
		/// <param name="variant">An IANA language subtag optionally combined with other IANA subtags using hyphens</param>
		public LocaleRange(string language = "*", string script = "*", string region = "*", string variant = "*")
		{
			this.language = string.IsNullOrEmpty(language) ? null : string.Intern(StringUtils.ToLowerCase(language));
			this.script = string.IsNullOrEmpty(script) ? null : string.Intern(StringUtils.ToTitleCase(script));
			this.region = string.IsNullOrEmpty(region) ? null : string.Intern(StringUtils.ToUpperCase(region));
			this.variant = string.IsNullOrEmpty(variant) ? null : string.Intern(variant);
		}
		
		public LocaleRange(TextPiece language, TextPiece script, TextPiece region, TextPiece variant)
		{
			this.language = language.count > 0 ? string.Intern(language.ToLower()) : null;
			this.script = script.count > 0 ? string.Intern(script.ToTitleCase()) : null;
			this.region = region.count > 0 ? string.Intern(region.ToUpper()) : null;
			this.variant = variant.count > 0 ? string.Intern(variant.ToString()) : null;
		}

		/// <summary>
		/// A value shorter than two characters, or with no '-' or '_' after its first character,
		/// becomes the language alone. Otherwise it is split on the separator found, with '-'
		/// preferred, into at most four parts in the order language, script, region, variant, and
		/// missing parts are filled with "*". Two parts are read as language and script, so
		/// "pt-*-BR" is the form that targets a region. An empty part, as in "fr--CA", becomes
		/// null.
		/// </summary>
		public static LocaleRange Parse(string value)
		{
			int length = value != null ? value.Length : 0;

			if(length < 2) return new LocaleRange(value, "*", "*", "*");

			char separator;

			if(value.IndexOf('-', 0, length) > 0)
			{
				separator = '-';
			}
			else if(value.IndexOf('_', 0, length) > 0)
			{
				separator = '_';
			}
			else
			{
				return new LocaleRange(value, "*", "*", "*");
			}

			using(DynamicArray<TextPiece> parts = DynamicArray<TextPiece>.Get())
			{
				TextPiece.Split(value, 0, length, separator, 4, StringSplitOptions.None, parts);

				if(parts.size <= 0) throw new InvalidOperationException("Something went wring, can't be zero split here!");

				switch(parts.size)
				{
					case 1:
						return new LocaleRange(parts.array[0], WILDCARD, WILDCARD, WILDCARD);
					case 2:
						return new LocaleRange(parts.array[0], parts.array[1], WILDCARD, WILDCARD);
					case 3:
						return new LocaleRange(parts.array[0], parts.array[1], parts.array[2], WILDCARD);
					default:
						return new LocaleRange(parts.array[0], parts.array[1], parts.array[2], parts.array[3]);
				}
			}
		}

		/// <summary>
		/// For example, the range zh-*-HK matches zh-Hant-HK but not zh-Hant-TW.
		/// </summary>
		public bool Satisfy(BaseLocale value)
		{
			if(this.language != "*" && this.language != value.language)
			{
				return false;
			}
			
			if(this.script != "*" && this.script != value.script)
			{
				return false;
			}
			
			if(this.region != "*" && this.region != value.region)
			{
				return false;
			}

			if(this.variant != "*" && this.variant != value.variant)
			{
				return false;
			}

			return true;
		}

		public override string ToString()
		{
			return ToString('-');
		}

		/// <summary>
		/// A missing language writes nothing, so no leading separator appears and the output starts
		/// directly with the script.
		/// </summary>
		public string ToString(char separator)
		{
			using(MemoryWriter builder = MemoryWriter.Get())
			{
				int count = builder.Write(language);
				if(count == 0) count += builder.Write(string.Empty);

				if(!string.IsNullOrEmpty(script))
				{
					if(count > 0) builder.Write(separator);
					count += builder.Write(script);
				}

				if(!string.IsNullOrEmpty(region))
				{
					if(count > 0) builder.Write(separator);
					count += builder.Write(region);
				}

				if(!string.IsNullOrEmpty(variant))
				{
					if(count > 0) builder.Write(separator);
					count += builder.Write(variant);
				}

				return builder.ToString();
			}
		}
	}
}
