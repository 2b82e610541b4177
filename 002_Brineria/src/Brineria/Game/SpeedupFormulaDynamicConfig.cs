using BRARIMEX.Serialization;

namespace Brineria.Game
{
	public class SpeedupFormulaDynamicConfig : IDeserializable
	{
		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
		}
	}
}
