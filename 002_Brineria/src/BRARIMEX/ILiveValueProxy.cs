/*
 * Proxy whose Source picks the Constant, the Function or the Live member.
 */
namespace BRARIMEX
{
	public interface ILiveValueProxy
	{
		LiveValueSource Source { get; set; }

		object Constant { get; set; }

		object Function { get; set; }

		ILiveValue Live { get; set; }

		void Clear();
	}
}
