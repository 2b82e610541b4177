using BRARIMEX.Serialization;

namespace Brineria.Game
{
	public class ExchangeDynamicConfig : IDeserializable
	{
		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
		}
	}
}
