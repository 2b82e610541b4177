/*
 * Hook that receives the read-only pack and the context after deserializing.
 */
namespace BRARIMEX.Serialization
{
	public interface IDeserializeAware
	{
		void OnDeserialized(IPackReadOnly info, ISerializationContext context);
	}
}
