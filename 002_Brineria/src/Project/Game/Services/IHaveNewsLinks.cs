/*
 * Exposes a DynamicArray of NewsLink entries through Links.
 */
using BRARIMEX.Collections;

namespace Project.Game.Services
{
	public interface IHaveNewsLinks
	{
		DynamicArray<NewsLink> Links { get; }
	}
}
