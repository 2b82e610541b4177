/*
 * Exposes a settable Signal named OnFinish.
 */
using Brineria.MVCS;

namespace Promises
{
	public interface IWillFinish
	{
		Signal OnFinish { get; set; }
	}
}
