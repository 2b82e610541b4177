/*
 * Write side of a pack; the flag on Write decides whether an existing key is replaced.
 */
using BRARIMEX.Runtime.Serialization;

namespace BRARIMEX.Serialization
{
	public interface IPackWriteOnly
	{
		PackValue this[PackKey key] { set; }

		void Write(PackKey key, PackValue value, bool overwriteIfExist);
	}
}
