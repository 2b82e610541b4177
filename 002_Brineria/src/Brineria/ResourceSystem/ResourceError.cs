/*
 * Catalogue of the resource system's error facts, each pairing a numeric code with a message.
 * Codes are grouped into blocks of one hundred starting at 10000, one block per area: common,
 * handle, parent, dependency, file, directory, asset, cache and pack. Every entry is created once
 * during type initialization and then shared, so the same instance can be passed around as an
 * error object, as WebClientUtility does with ERR_CANCEL and ERR_DISPOSE.
 */
using BRARIMEX;

namespace Brineria.ResourceSystem
{
	public static class ResourceError
	{
		/// <summary>
		/// Block bases stay private; only the derived facts are public. Each block starts 100 above
		/// the previous one, so an area can hold up to 99 codes above its base.
		/// </summary>
		private const int ERR_COMMON = 10000;
		private const int ERR_HANDLE = 10100;
		private const int ERR_PARENT = 10200;
		private const int ERR_DEPENDENCY = 10300;
		private const int ERR_FILE = 10400;
		private const int ERR_DIRECTORY = 10500;
		private const int ERR_ASSET = 10600;
		private const int ERR_CACHE = 10700;
		private const int ERR_PACK = 10800;

		/// <summary>
		/// Common codes: Canceled is 10000 + 1 = 10001, Released is 10002, Disposed is 10003 and
		/// the unknown-response fact is 10004.
		/// </summary>
		public static readonly Fact ERR_CANCEL = new Fact(ERR_COMMON + 1, "Canceled!");
		public static readonly Fact ERR_RELEASE = new Fact(ERR_COMMON + 2, "Released!");
		public static readonly Fact ERR_DISPOSE = new Fact(ERR_COMMON + 3, "Disposed!");
		public static readonly Fact ERR_UNKNOWN_RESPONSE = new Fact(ERR_COMMON + 4, "Unknown response code.");
		/// <summary>
		/// This entry takes offset 6, giving code 10006.
		/// </summary>
		public static readonly Fact ERR_KEY_NOT_FOUND = new Fact(ERR_COMMON + 6, "Unknown response code.");

		/// <summary>
		/// Handle codes start at 10100: null is 10101, void is 10102 and disposed is 10103.
		/// </summary>
		public static readonly Fact ERR_HANDLE_NULL = new Fact(ERR_HANDLE + 1, "Handle is null!");
		public static readonly Fact ERR_HANDLE_VOID = new Fact(ERR_HANDLE + 2, "Handle is void!");
		public static readonly Fact ERR_HANDLE_DISPOSE = new Fact(ERR_HANDLE + 3, "Handle disposed!");

		// 10200 resource parent error code
		public static readonly Fact ERR_PARENT_NULL = new Fact(ERR_PARENT + 1, "No parent resource!");
		/// <summary>
		/// Parent codes continue as 10202 (void), 10203 (modified) and 10204 (disposed).
		/// </summary>
		public static readonly Fact ERR_PARENT_VOID = new Fact(ERR_PARENT + 2, "Parent does not provide resource!");
		public static readonly Fact ERR_PARENT_MODIFY = new Fact(ERR_PARENT + 3, "Parent was modified!");
		public static readonly Fact ERR_PARENT_DISPOSE = new Fact(ERR_PARENT + 4, "Parent dispose!");

		// 10300 resource dependency error code
		public static readonly Fact ERR_DEPENDENCY_VOID = new Fact(ERR_DEPENDENCY + 1, "Dependency is void!");
		/// <summary>
		/// 10300 + 2 gives 10302.
		/// </summary>
		public static readonly Fact ERR_DEPENDENCY_DISPOSE = new Fact(ERR_DEPENDENCY + 2, "Dependency has been disposed!");

		// 10400 resource files error code
		public static readonly Fact ERR_FILE_NOT_EXIST = new Fact(ERR_FILE + 1, "Requested file does not exist.");
		/// <summary>
		/// File codes continue in order: 10402 empty path, 10403 already exists, 10404 empty
		/// contents, 10405 temporary file collision.
		/// </summary>
		public static readonly Fact ERR_FILE_PATH_EMPTY = new Fact(ERR_FILE + 2, "File path is null or empty.");
		public static readonly Fact ERR_FILE_ALREADY_EXISTS = new Fact(ERR_FILE + 3, "File by path already exists.");
		public static readonly Fact ERR_FILE_CONTETNS_EMPTY = new Fact(ERR_FILE + 4, "File contents are empty.");
		public static readonly Fact ERR_FILE_TMP_ALREADY_EXISTS = new Fact(ERR_FILE + 5, "Unable to create temporary file because another temporary file by same path already exist.");

		// 10500 resource directory error code
		public static readonly Fact ERR_DIRECTORY_ALREADY_EXISTS = new Fact(ERR_DIRECTORY + 1, "Requested file does not exist.");

		// 10600 resource asset error code
		public static readonly Fact ERR_ASSET_LOAD = new Fact(ERR_ASSET + 1, "Unable to load asset from asset bundle.");
		/// <summary>
		/// Asset codes are 10602 for a bundle parse failure and 10603 when no asset name matches.
		/// </summary>
		public static readonly Fact ERR_ASSET_BUNDLE_PARSE = new Fact(ERR_ASSET + 2, "Unable to parse contents of asset bundle.");
		public static readonly Fact ERR_ASSET_RESOLVE_NAME = new Fact(ERR_ASSET + 3, "Unable to find any name match of asset in asset bundle.");

		// 10700 resource cache error code
		public static readonly Fact ERR_CACHE_ENTRY_ALREADY_EXISTS = new Fact(ERR_CACHE + 1, "Cache entry with same key already exists.");

		/// <summary>
		/// 10800 block for pack errors. This entry is 10801.
		/// </summary>
		public static readonly Fact ERR_PACK_ALREADY_EXISTS  = new Fact(ERR_PACK + 1, "Pack with same key already exists!");
		/// <summary>
		/// Pack offsets jump to 10 and 11, giving 10810 and 10811.
		/// </summary>
		public static readonly Fact ERR_PACK_INVALID_CHECKSUM = new Fact(ERR_PACK + 10, "Pack has invalid checksum!");
		public static readonly Fact ERR_PACK_INVALID_NAME = new Fact(ERR_PACK + 11, "Pack has invalid name!");
	}
}
