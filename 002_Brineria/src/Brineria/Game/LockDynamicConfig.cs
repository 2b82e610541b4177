/*
 * Deserialize reads each field from the pack by its key. petsButtonLevel is not stored as a
 * number; it is turned into a player level condition.
 */
using BRARIMEX.Serialization;

namespace Brineria.Game
{
	/// <summary>
	/// Server-tunable locks: the levels that open features, and whether the news are on.
	/// </summary>
	public class LockDynamicConfig : IDeserializable
	{
		public int levelCup;
		public int buildingsAutoplaceLevel;
		public int bankChestTabUnlockLevel;
		public bool newsEnabled;
		/// <summary>
		/// Starts as a level-0 condition, and is replaced only when the Ref call for
		/// petsButtonLevel returns true.
		/// </summary>
		public IGameConditionEntity petsButtonLevelLock = PlayerCondition.Level(0);

		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
			info.Ref("levelCup", ref levelCup);
			info.Ref("buildingsAutoplaceLevel", ref buildingsAutoplaceLevel);
			info.Ref("bankChestTabUnlockLevel", ref bankChestTabUnlockLevel);
			info.Ref("newsEnabled", ref newsEnabled);
			int petsButtonLevel = 0;
			if (info.Ref("petsButtonLevel", ref petsButtonLevel))
				petsButtonLevelLock = PlayerCondition.Level(petsButtonLevel);
		}
	}
}
