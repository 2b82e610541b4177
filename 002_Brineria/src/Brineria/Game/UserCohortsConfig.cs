using BRARIMEX.Serialization;

namespace Brineria.Game
{
	public class UserCohortsConfig : IDeserializable
	{
		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
		}
	}
}
