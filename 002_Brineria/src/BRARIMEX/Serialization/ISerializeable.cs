/*
 * Writes the implementer into a write-only pack, using the context.
 */
namespace BRARIMEX.Serialization
{
	public interface ISerializeable
	{
		void Serialize(IPackWriteOnly info, ISerializationContext context);
	}
}
