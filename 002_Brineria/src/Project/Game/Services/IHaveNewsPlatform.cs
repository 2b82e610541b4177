/*
 * Exposes a DynamicArray of NewsPlatform values through Platforms.
 */
using BRARIMEX.Collections;

namespace Project.Game.Services
{
	public interface IHaveNewsPlatform
	{
		DynamicArray<NewsPlatform> Platforms { get; }
	}
}
