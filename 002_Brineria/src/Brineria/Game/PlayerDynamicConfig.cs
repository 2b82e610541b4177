using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.Game
{
	/// <summary>
	/// Server-tunable player values: the youngest allowed age, the age below which a player is a
	/// kid, and the XP each level needs (levelXP[level - 1]).
	/// </summary>
	public class PlayerDynamicConfig : IDeserializable
	{
		public int minAge;
		public int kidAge = 13;
		public int startMoney;
		public int startCoins;
		public DynamicArray<int> levelXP = new DynamicArray<int>();

		/// <summary>
		/// The XP that takes a player of this level to the next; past the table its last entry, 0
		/// without one.
		/// </summary>
		public int GetNextLevelDeltaXP(int level)
		{
			if (levelXP.size == 0) return 0;
			int index = level - 1;
			if (index < 0) index = 0;
			if (index >= levelXP.size) index = levelXP.size - 1;
			return levelXP.array[index];
		}

		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
			info.Ref("minAge", ref minAge);
			info.Ref("kidAge", ref kidAge);
			info.Ref("startMoney", ref startMoney);
			info.Ref("startCoins", ref startCoins);
			PackValue value;
			if (info.Get("levelXP", out value))
			{
				levelXP.Clear();
				context.UnpackList(value, levelXP);
			}
		}
	}
}
