/*
 * Checks whether a substring has the shape of a locale subtag: a language is 2 to 8 letters, an
 * extended language 3 letters, and a script 4 letters. A region is 2 letters, 3 digits, or CHT or
 * CHS in any case. Only ASCII letters and digits count.
 */
namespace Project.Game.L10n
{
	public static class LocaleUtils
	{
		public static bool IsLanguage(string value, int offset, int size)
		{
			return size >= 2 && size <= 8 && IsAlphaString(value, offset, size);
		}

		public static bool IsExtlang(string value, int offset, int size)
		{
			return size == 3 && IsAlphaString(value, offset, size);
		}

		public static bool IsScript(string value, int offset, int size)
		{
			return size == 4 && IsAlphaString(value, offset, size);
		}

		public static bool IsRegion(string value, int offset, int size)
		{
			switch(size)
			{
				case 2:
					return IsAlphaString(value, offset, size);
				// string.Compare with ignoreCase compares the three characters at offset, so "cht"
				// passes as a region.
				case 3:
					return
						IsNumericString(value, offset, size) ||
						string.Compare(value, offset, "CHT", 0, size, true) == 0 ||
						string.Compare(value, offset, "CHS", 0, size, true) == 0;
			}

			return false;
		}

		/// <summary>
		/// offset + size must stay within value or the indexer throws; a size of 0 returns true.
		/// </summary>
		public static bool IsAlphaString(string value, int offset, int size)
		{
			int limit = offset + size;

			while(offset < limit)
			{
				if(!IsAlpha(value[offset])) return false;
				offset++;
			}

			return true;
		}

		public static bool IsNumericString(string value, int offset, int size)
		{
			int limit = offset + size;

			while(offset < limit)
			{
				if(!IsNumeric(value[offset])) return false;
				offset++;
			}

			return true;
		}
		
		public static bool IsLower(char c)
		{
			return c >= 'a' && c <= 'z';
		}
	
		public static bool IsUpper(char c)
		{
			return c >= 'A' && c <= 'Z';
		}
	
		public static bool IsAlpha(char c)
		{
			return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
		}
	
		public static bool IsNumeric(char c)
		{
			return c >= '0' && c <= '9';
		}
	}
}
