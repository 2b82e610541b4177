/*
 * Gives the current time as a DateTime: GameTime.UnixMinValue plus GameTime.UnixTime().
 */
using System;

namespace Brineria.Game
{
	public class NewOfflineManager
	{
		public DateTime DateTime
		{
			get { return GameTime.UnixMinValue + GameTime.UnixTime(); }
		}
	}
}
