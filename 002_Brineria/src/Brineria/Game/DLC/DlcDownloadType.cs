/*
 * Two DLC download kinds; Mandatory is 0, the default value.
 */
namespace Brineria.Game.DLC
{
	public enum DlcDownloadType
	{
		Mandatory,
		Silent
	}
}
