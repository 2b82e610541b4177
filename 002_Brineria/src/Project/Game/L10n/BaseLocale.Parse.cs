/*
 * Parses a locale string into a BaseLocale by splitting it with the TextPiece splitter and sorting
 * every part after the first by its length and characters. Each failure returns its own L10NErrors
 * code and leaves result at its default; success returns Fact.OK.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Project.Game.L10n
{
	public partial struct BaseLocale
	{
		/// <summary>
		/// Reads "language[-script][-region][-variant]" with '-' or '_' between the parts; a part of
		/// four letters is the script, two letters or three digits the region, anything else the
		/// variant.
		/// </summary>
		public static Fact TryParse(string value, out BaseLocale result)
		{
			result = default(BaseLocale);

			if(string.IsNullOrEmpty(value)) return L10NErrors.ERR_PARSE_NULL_OR_EMPTY;

			// The separator is '-' if any hyphen appears, else '_'. So "en-US_x" splits only into
			// "en" and "US_x", and "US_x" becomes the variant because '_' is not a letter.
			char separator = value.IndexOf('-') >= 0 ? '-' : '_';

			using(DynamicArray<TextPiece> parts = DynamicArray<TextPiece>.Get())
			{
				TextPiece.Split(value, 0, value.Length, separator, Int32.MaxValue, StringSplitOptions.None, parts);

				if(parts.size <= 0) return L10NErrors.ERR_PARSE_UNABLE_TO_SPLIT;

				for(int i = 0; i < parts.size; i++)
				{
					// StringSplitOptions.None keeps empty parts, so "en--US" fails here, as does
					// any one-character part.
					if(parts.array[i].count < 2) return L10NErrors.ERR_PARSE_SHORT_COMPONENT;
				}

				TextPiece language = parts.array[0];
				// The language must be two or three letters.
				if(language.count > 3 || !IsLetters(language)) return L10NErrors.ERR_PARSE_LANGUAGE_FORMAT;

				TextPiece script = default(TextPiece);
				TextPiece region = default(TextPiece);
				TextPiece variant = default(TextPiece);

				for(int i = 1; i < parts.size; i++)
				{
					TextPiece part = parts.array[i];

					// For "zh-Hant-TW", "Hant" is the script and "TW" the region; a second part of
					// the same kind is rejected below.
					if(part.count == 4 && IsLetters(part))
					{
						if(script.count > 0) return L10NErrors.ERR_PARSE_MULTIPLE_SCRIPT_MATCH;
						script = part;
					}
					else if((part.count == 2 && IsLetters(part)) || (part.count == 3 && IsDigits(part)))
					{
						if(region.count > 0) return L10NErrors.ERR_PARSE_MULTIPLE_REGION_MATCH;
						region = part;
					}
					else
					{
						if(variant.count > 0) return L10NErrors.ERR_PARSE_MULTIPLE_VARIANT_MATCH;
						variant = part;
					}
				}

				result = new BaseLocale(language, script, region, variant);
				return Fact.OK;
			}
		}

		/// <summary>
		/// char.IsLetter accepts any Unicode letter, not only ASCII.
		/// </summary>
		static bool IsLetters(TextPiece part)
		{
			for(int i = 0; i < part.count; i++)
			{
				if(!char.IsLetter(part[i])) return false;
			}

			return true;
		}

		static bool IsDigits(TextPiece part)
		{
			for(int i = 0; i < part.count; i++)
			{
				if(!char.IsDigit(part[i])) return false;
			}

			return true;
		}
	}
}
