using System.Collections.Generic;

namespace Brineria.Game
{
	/// <summary>
	/// Something that keeps stats of its own or of its parts.
	/// </summary>
	public interface IStatsNode
	{
		void CollectStats(IList<IStats> buffer);
	}
}
