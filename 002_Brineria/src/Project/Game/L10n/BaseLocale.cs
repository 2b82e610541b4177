/*
 * An immutable locale value made of language, script, region and variant. Each part is stored as
 * null when empty; otherwise it is case-normalized (language lower case, script title case, region
 * upper case, variant unchanged) and interned. The hash is computed once at construction, and
 * equality checks it before comparing the four parts. Parse wraps TryParse and throws its failure.
 * Precision, the indexer and ToPrecision let a caller drop trailing parts, and Equality applies
 * the same equality rules in hashed collections.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.IO;

namespace Project.Game.L10n
{
	public partial struct BaseLocale : IEquatable<BaseLocale>
	{
		public readonly string language;
		public readonly string script;
		public readonly string region;
		public readonly string variant;

		/// <summary>
		/// Cached at construction. default(BaseLocale) has 0, the same as a locale whose parts are
		/// all null.
		/// </summary>
		public readonly int hash;

		public BaseLocale(string language) : this(language, null, null, null) { }

		public BaseLocale(string language, string region) : this(language, null, region, null) { }

		public BaseLocale(BRARIMEX.TextPiece language, BRARIMEX.TextPiece script, BRARIMEX.TextPiece region, BRARIMEX.TextPiece variant)
		{
			this.language = language.count > 0 ? string.Intern(language.ToLower()) : null;
			this.script = script.count > 0 ? string.Intern(script.ToTitleCase()) : null;
			this.region = region.count > 0 ? string.Intern(region.ToUpper()) : null;
			this.variant = variant.count > 0 ? string.Intern(variant.ToString()) : null;

			this.hash = GetHashCode(this.language, this.script, this.region, this.variant);
		}

		public BaseLocale(string language, string script, string region, string variant = null)
		{
			this.language = string.IsNullOrEmpty(language) ? null : string.Intern(BRARIMEX.StringUtils.ToLowerCase(language));
			this.script = string.IsNullOrEmpty(script) ? null : string.Intern(BRARIMEX.StringUtils.ToTitleCase(script));
			this.region = string.IsNullOrEmpty(region) ? null : string.Intern(BRARIMEX.StringUtils.ToUpperCase(region));
			this.variant = string.IsNullOrEmpty(variant) ? null : string.Intern(variant);

			this.hash = GetHashCode(this.language, this.script, this.region, this.variant);
		}

		public static BaseLocale Parse(string value)
		{
			BaseLocale result;
			var fact = TryParse(value, out result);

			if(fact.Faulty)
			{
				throw fact.Throwable;
			}

			return result;
		}

		/// <summary>
		/// Index of the most specific part that is set, so "en-US" gives 2 even without a script,
		/// and a locale with no parts gives -1.
		/// </summary>
		public int Precision
		{
			get
			{
				if(!string.IsNullOrEmpty(variant)) return 3;
				if(!string.IsNullOrEmpty(region)) return 2;
				if(!string.IsNullOrEmpty(script)) return 1;
				if(!string.IsNullOrEmpty(language)) return 0;

				return -1;
			}
		}

		public string this[int index]
		{
			get
			{
				switch(index)
				{
					case 0: return language;
					case 1: return script;
					case 2: return region;
					case 3: return variant;

					default: throw new ArgumentOutOfRangeException("index", index, null);
				}
			}
		}

		/// <summary>
		/// A null argument keeps the current part, so a part can be removed only by passing an
		/// empty string, which the constructor turns into null.
		/// </summary>
		public BaseLocale Change(string language = null, string script = null, string region = null, string variant = null)
		{
			return new BaseLocale(language ?? this.language, script ?? this.script, region ?? this.region, variant ?? this.variant);
		}

		/// <summary>
		/// Keeps the parts whose index is at most precision: zh-Hant-TW at 1 becomes zh-Hant, and
		/// at -1 every part is dropped.
		/// </summary>
		public BaseLocale ToPrecision(int precision)
		{
			return new BaseLocale(
				precision >= 0 ? this.language : null,
				precision >= 1 ? this.script : null,
				precision >= 2 ? this.region : null,
				precision >= 3 ? this.variant : null);
		}

		public bool Equals(BaseLocale other)
		{
			return this.hash == other.hash &&
			(
				this.language == other.language &&
				this.script == other.script &&
				this.region == other.region &&
				this.variant == other.variant
			);
		}

		public override string ToString()
		{
			return ToString('-');
		}

		/// <summary>
		/// When writing the language adds nothing, the text "null" is written in its place. Each
		/// later non-empty part follows a separator, so en with region US gives "en-US".
		/// </summary>
		public string ToString(char separator)
		{
			using(MemoryWriter builder = MemoryWriter.Get())
			{
				int count = builder.Write(language);
				if(count == 0) count += builder.Write("null");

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

		/// <summary>
		/// Multiplication binds tighter than ^, so each step is (31 * hash) ^ part. Null parts are
		/// skipped, so a locale with only a language hashes to that string's own hash.
		/// </summary>
		static int GetHashCode(string language, string script, string region, string variant)
		{
			int hash = 0;

			if(language != null)
			{
				hash = 31 * hash ^ language.GetHashCode();
			}

			if(script != null)
			{
				hash = 31 * hash ^ script.GetHashCode();
			}

			if(region != null)
			{
				hash = 31 * hash ^ region.GetHashCode();
			}

			if(variant != null)
			{
				hash = 31 * hash ^ variant.GetHashCode();
			}

			return hash;
		}

		public class Equality : IEqualityComparer<BaseLocale>
		{
			public static readonly Equality Default = new Equality();

			public int GetHashCode(BaseLocale x)
			{
				return x.hash;
			}

			public bool Equals(BaseLocale x, BaseLocale y)
			{
				return x.hash == y.hash &&
				(
					x.language == y.language &&
					x.script == y.script &&
					x.region == y.region &&
					x.variant == y.variant
				);
			}
		}
	}
}
