/*
 * Challenge config read as IDeserializable; it holds no fields.
 */
using BRARIMEX.Serialization;

namespace Brineria.Game
{
	public class ChallangeDynamicConfig : IDeserializable
	{
		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
		}
	}
}
