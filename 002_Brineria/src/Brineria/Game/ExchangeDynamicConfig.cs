using BRARIMEX.Serialization;

namespace Brineria.Game
{
	/// <summary>
	/// Coins-to-money rate read by GameBalance.ExchangeCoinsToMoney; the result is rounded to a
	/// multiple of roundTo.
	/// </summary>
	public class ExchangeDynamicConfig : IDeserializable
	{
		public float coef1;
		public float coef2;
		public int roundTo = 1;

		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
			info.Ref("coef1", ref coef1);
			info.Ref("coef2", ref coef2);
			info.Ref("roundTo", ref roundTo);
		}
	}
}
