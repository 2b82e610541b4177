/*
 * UI event routing mode: Bubble is 0 and Direct is 1.
 */
namespace Brineria.UI 
{
	public enum EventRouting 
	{
		Bubble,

		Direct,
	}
}
