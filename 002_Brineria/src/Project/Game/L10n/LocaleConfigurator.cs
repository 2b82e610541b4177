/*
 * Maps locales to configured locale strings through an ordered list of ranges in which earlier
 * entries win. Resolution narrows the locale one part at a time and takes the first entry whose
 * range matches. If none matches, it falls back to the last entry added.
 */
using BRARIMEX;

namespace Project.Game.L10n
{
	public class LocaleConfigurator
	{
		protected ArraySize<LocaleEntry> entries;

		public void AddRange(string range, string value)
		{
			AddRange(LocaleRange.Parse(range), value);
		}

		public void AddRange(LocaleRange range, string value)
		{
			BaseLocale result;
			var fact = BaseLocale.TryParse(value, out result);

			// just ignore invalid locale
			if(fact.LogError()) return;

			AddRange(range, result, value);
		}

		public void AddRange(LocaleRange range, BaseLocale locale, string value)
		{
			LocaleEntry entry = new LocaleEntry
			{
				raw = value,
				range = range,
				locale = locale,
			};

			Arrays.Add(ref entries.array, ref entries.size, entry);
		}

		public Fact ResolveLocale(BaseLocale value, out string result)
		{
			LocaleEntry found;
			Fact fact = ResolveLocale(value, out found);

			result = found.raw;

			return fact;
		}

		public Fact ResolveLocale(BaseLocale value, out BaseLocale result)
		{
			LocaleEntry found;
			Fact fact = ResolveLocale(value, out found);

			result = found.locale;

			return fact;
		}

		/// <summary>
		/// Starts at the most specific part present and drops trailing parts each round, so entries
		/// whose ranges need a part to be empty can match later. With LocaleService's list,
		/// zh-Hant-TW passes over "zh-Hans" and "zh-*-HK" and matches "zh-Hant" in the first round.
		/// </summary>
		protected Fact ResolveLocale(BaseLocale value, out LocaleEntry result)
		{
			result = default(LocaleEntry);

			for(int i = 3; i >= 0; i--)
			{
				// reached the maximum allowed precision
				if(string.IsNullOrEmpty(value[i])) continue;

				value = value.ToPrecision(i);

				for(int j = 0; j < entries.size; j++)
				{
					LocaleEntry entry = entries.array[j];
					var ranges = entry.range;

					if(ranges.Satisfy(value) == false) continue;

					result = entry;
					return Fact.OK;
				}
			}

			if(entries.size < 1)
			{
				return "List of locales is empty!";
			}

			result = entries.array[entries.size - 1];
			return Fact.OK;
		}

		protected struct LocaleEntry
		{
			public string raw;
			public LocaleRange range;
			public BaseLocale locale;
		}
	}
}
