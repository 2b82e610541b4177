/*
 * Represents a locale as language, script, region and variant and normalizes each part on
 * construction: language lower case, script title case, region upper case, variant unchanged.
 * Empty parts are stored as null, and all strings are interned. The hash is computed once in the
 * constructor and checked first in equality. Depth and the indexer expose parts by level,
 * WithDepth and Change build new values, ToString joins the parts, and Parse throws when TryParse
 * fails.
 */
using System.Collections.Generic;
using System;
using Project.Game;
using BRARIMEX;
using BRARIMEX.IO;

namespace Project.Game.L10n {
	/*
	 * Locale is a standartized set of character encodings and interpretation rules for 
	 * displaying regional information - a Locale.
	 */ 
	public partial struct Locale : IEquatable<Locale> {

		/// <summary>
		/// Each language must have a two- or three-letter code
		/// </summary>
		public readonly string language;

		/// <summary>
		/// Script code, stored in title case or as null.
		/// </summary>
		public readonly string script;

		/// <summary>
		/// Each country must have a two-letter code
		/// </summary>
		public readonly string region;

		/// <summary>
		/// Used to denote any minor variations such as dialects or other variations
		/// </summary>
		public readonly string variant;

		/// <summary>
		/// Cached from the normalized parts in both constructors; a default Locale has hash 0 and
		/// all parts null.
		/// </summary>
		public readonly int hash;

		/// <summary>
		/// Language and region shortcut; the four-part string constructor normalizes them.
		/// </summary>
		public Locale(string language, string region)
			: this (language, null, region, null) {}

		/// <summary>
		/// TextPiece overload: a part with count 0 becomes null.
		/// </summary>
		public Locale(TextPiece language, TextPiece script, TextPiece region, TextPiece variant) {
			this.language = language.count > 0 ? StringUtils.Intern(language.ToLower()) : null;
			this.script = script.count > 0 ? StringUtils.Intern(script.ToTitleCase()) : null;
			this.region = region.count > 0 ? StringUtils.Intern(region.ToUpper()) : null;
			this.variant = variant.count > 0 ? StringUtils.Intern(variant.ToString()) : null;

			hash = GetHashCode(this.language, this.script, this.region, this.variant);
		}

		/// <summary>
		/// Example: ("EN", null, "us") gives language en, script null and region US.
		/// </summary>
		public Locale(string language, string script, string region, string variant = null) {
			this.language = string.IsNullOrEmpty(language) ? null : StringUtils.Intern(StringUtils.ToLowerCase(language));
			this.script = string.IsNullOrEmpty(script) ? null : StringUtils.Intern(StringUtils.ToTitleCase(script));
			this.region = string.IsNullOrEmpty(region) ? null : StringUtils.Intern(StringUtils.ToUpperCase(region));
			// Variant keeps its case and is only interned.
			this.variant = string.IsNullOrEmpty(variant) ? null : StringUtils.Intern(variant);

			hash = GetHashCode(this.language, this.script, this.region, this.variant);
		}

		/// <summary>
		/// Get depth of specialization means the locale. 0 - language only. 3 - is maximum possible (language, script, region + variant)
		/// </summary>
		public int Depth {
			// Depth reports the most specific non-empty part, not how many parts are set: language
			// plus region gives 2, a variant alone gives 3, and an all-null locale gives -1.
			get {
				if (!string.IsNullOrEmpty(variant)) { return 3; }
				if (!string.IsNullOrEmpty(region)) { return 2; }
				if (!string.IsNullOrEmpty(script)) { return 1; }
				if (!string.IsNullOrEmpty(language)) { return 0; }

				return -1;
			}
		}

		/// <summary>
		/// [!] For performance use only.
		/// </summary>
		public string this[int index] {
			// Index order matches Depth: 0 language, 1 script, 2 region, 3 variant; any other
			// index throws.
			get {
				switch (index) {
					case 0: return language;
					case 1: return script;
					case 2: return region;
					case 3: return variant;

					default: throw new ArgumentOutOfRangeException("index", index, null);
				}
			}
		}

		/// <summary>
		/// A null argument keeps the current part, while an empty string clears it, because the
		/// constructor stores empty parts as null.
		/// </summary>
		public Locale Change(string language = null, string script = null, string region = null, string variant = null) {
			return new Locale(
				language ?? this.language,
				script ?? this.script,
				region ?? this.region,
				variant ?? this.variant
			);
		}

		/// <summary>
		/// Keeps the parts up to the given level: WithDepth(1) on zh-Hant-TW gives zh-Hant, and a
		/// negative depth gives an all-null locale.
		/// </summary>
		public Locale WithDepth(int depth) {
			return new Locale(
				depth >= 0 ? language : null,
				depth >= 1 ? script : null,
				depth >= 2 ? region : null,
				depth >= 3 ? variant : null
			);
		}


		#region IEquatable<Locale>

		/// <summary>
		/// The cached hash rejects most mismatches quickly; string == then compares values.
		/// </summary>
		public bool Equals(Locale other) {
			return hash == other.hash
				&& language == other.language
				&& script == other.script
				&& region == other.region
				&& variant == other.variant;
		}
		#endregion

			
		#region Object

		public override string ToString() {
			return ToString('-');
		}
		
		/// <summary>
		/// Writes the language, or the text null when it is missing, then each later non-empty part
		/// preceded by the separator, for example en-US or null-US.
		/// </summary>
		public string ToString(char separator) {
			using (var builder = MemoryWriter.Get()) {
				int total = builder.Write(language);
				if (total == 0) {
					total += builder.Write("null");
				}

				if (!string.IsNullOrEmpty(script)) {
					if (total > 0) { builder.Write(separator); }
					total += builder.Write(script);
				}

				if (!string.IsNullOrEmpty(region)) {
					if (total > 0) { builder.Write(separator); }
					total += builder.Write(region);
				}

				if (!string.IsNullOrEmpty(variant)) {
					if (total > 0) { builder.Write(separator); }
					total += builder.Write(variant);
				}
				
				return builder.ToString();
			}
		}

		/// <summary>
		/// Each present part updates result = 31 * result ^ partHash; * binds tighter than ^, so
		/// the multiply happens before the XOR. Null parts are skipped, so en with region US hashes
		/// the same however the missing script is treated.
		/// </summary>
		private static int GetHashCode(string language, string script, string region, string variant) {
			int result = 0;

			if (language != null) { result = 31 * result ^ language.GetHashCode(); }
			if (script != null) { result = 31 * result ^ script.GetHashCode(); }
			if (region != null) { result = 31 * result ^ region.GetHashCode(); }
			if (variant != null) { result = 31 * result ^ variant.GetHashCode(); }

			return result;
		}

		#endregion


		#region Compare

		#region IEqualityComparer

		/// <summary>
		/// A comparer with the same rule as Equals that hashes with the cached value, for
		/// dictionaries and sets keyed by Locale.
		/// </summary>
		public class Equality : System.Collections.Generic.IEqualityComparer<Locale> {
			public readonly static Equality Default = new Equality();

			public int GetHashCode(Locale x) {
				return x.hash;
			}

			public bool Equals(Locale x, Locale y) {
				return x.hash == y.hash
					&& x.language == y.language
					&& x.script == y.script
					&& x.region == y.region
					&& x.variant == y.variant;
			}
		}

		#endregion
		#endregion

		public static Locale Parse(string value) {
			Locale result;
			var fact = TryParse(value, out result);
			// Failure is reported by throwing the fact's Throwable instead of returning it.
			if (fact.Faulty) { throw fact.Throwable; }

			return result;
		}

		#region Helper

		/// <summary>
		/// Wraps the string in a TextPiece and delegates to the TextPiece TryParse.
		/// </summary>
		public static Fact TryParse(string value, out Locale result) {
			return TryParse(new TextPiece(value), out result);
		}

		#endregion
	}
}
