/*
 * Action kinds on a collection: include or exclude by tag or ID, or none.
 */
namespace Brineria.Game.Controllers
{
	public enum CollectionActionType
	{
		None,
		IncludeByTag,
		IncludeOnlyByTag,
		ExcludeByTag,
		IncludeById,
		ExcludeById
	}
}
