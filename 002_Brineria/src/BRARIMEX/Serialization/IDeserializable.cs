/*
 * Fills the implementer from a read-only pack, using the given context.
 */
namespace BRARIMEX.Serialization
{
	public interface IDeserializable
	{
		void Deserialize(IPackReadOnly info, ISerializationContext context);
	}
}
