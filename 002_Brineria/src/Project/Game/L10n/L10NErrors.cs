/*
 * Defines locale parse error facts with codes in the 30000 range: 3000x for empty input and
 * splitting, 3001x for the language format, and 3002x for repeated region, script or variant
 * matches.
 */
namespace Project.Game.L10n {
	public static class L10NErrors {
		private const int ERR_PARSE = 30000;
		
		/// <summary>
		/// Each Fact pairs a code with a message; Locale.Parse throws a failed fact's Throwable.
		/// </summary>
		public static readonly BRARIMEX.Fact ERR_PARSE_NULL_OR_EMPTY = new BRARIMEX.Fact(30001, "Value is null or empty!");
		public static readonly BRARIMEX.Fact ERR_PARSE_UNABLE_TO_SPLIT = new BRARIMEX.Fact(30002, "Unable to split value by '-' or '_' symbol!");
		public static readonly BRARIMEX.Fact ERR_PARSE_SHORT_COMPONENT = new BRARIMEX.Fact(30003, "Part of locale can't be less than 2 symbols!");

		public static readonly BRARIMEX.Fact ERR_PARSE_LANGUAGE_FORMAT = new BRARIMEX.Fact(30011, "Invalid format of 'language'!");
		
		public static readonly BRARIMEX.Fact ERR_PARSE_MULTIPLE_REGION_MATCH = new BRARIMEX.Fact(30021, "Language has more than one 'region' pattern match!");
		public static readonly BRARIMEX.Fact ERR_PARSE_MULTIPLE_SCRIPT_MATCH = new BRARIMEX.Fact(30022, "Language has more than one 'script' pattern match!");
		public static readonly BRARIMEX.Fact ERR_PARSE_MULTIPLE_VARIANT_MATCH = new BRARIMEX.Fact(30023, "Language has more than one 'variant' pattern match!");
	}
}
