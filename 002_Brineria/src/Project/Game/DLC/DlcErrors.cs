/*
 * DLC error facts split into two code ranges: base 10000 for pack state and index problems, and
 * base 20000 for pack validation failures.
 */
using BRARIMEX;

namespace Project.Game.DLC
{
    public static class DlcErrors
    {
        /// <summary>
        /// Codes are the base plus an offset, for example ERR_DLC_INDEX_EMPTY is 10000 + 3 = 10003
        /// and ERR_PACK_OUTDATED is 20000 + 4 = 20004.
        /// </summary>
        private const int ERR = 10000;
        private const int ERR_VALIDATION = 20000;

        public static readonly Fact ERR_PACK_DISABLED = new Fact(ERR + 0x1, "Pack is disabled.");
        public static readonly Fact ERR_PACK_USER_GROUP_MISMATCH = new Fact(ERR + 0x2, "Pack user group does not match requested user group.");
        public static readonly Fact ERR_DLC_INDEX_EMPTY = new Fact(ERR + 0x3, "DLC packs index is null or empty.");

        public static readonly Fact ERR_PACK_NAME_INVALID = new Fact(ERR_VALIDATION + 0x1, "Pack name is null, empty or contains restricted characters!");
        public static readonly Fact ERR_PACK_FILENAME_INVALID = new Fact(ERR_VALIDATION + 0x2, "Pack filename is null, empty or contains restricted characters!");
        public static readonly Fact ERR_PACK_PLATFORM_INVALID = new Fact(ERR_VALIDATION + 0x3, "Pack platform is null, empty or contains restricted characters!");
        public static readonly Fact ERR_PACK_OUTDATED = new Fact(ERR_VALIDATION + 0x4, "Pack assembly time does not satisfy requirements!");
        public static readonly Fact ERR_PACK_DOES_NOT_EXIST = new Fact(ERR_VALIDATION + 0x5, "Pack file does not exist anymore!");
        
        /// <summary>
        /// Offset 100 gives 20100, leaving offsets 6 to 99 free for further validation codes.
        /// </summary>
        public static readonly Fact ERR_PACK_VERSION_LIMIT_PARSE_ERROR = new Fact(ERR_VALIDATION + 100, "Parse error of the version limit.");
    }
}
