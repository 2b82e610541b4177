using BRARIMEX.Serialization;

namespace Brineria.Game
{
	/// <summary>
	/// The number of A/B groups; a new user's creation time picks one (0 when no groups are set).
	/// </summary>
	public class UserCohortsConfig : IDeserializable
	{
		public int groups;

		public int GetUserType(long creationTime)
		{
			if (groups <= 0)
				return 0;
			long group = creationTime % groups;
			return (int)(group < 0 ? group + groups : group);
		}

		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
			info.Ref("groups", ref groups);
		}
	}
}
