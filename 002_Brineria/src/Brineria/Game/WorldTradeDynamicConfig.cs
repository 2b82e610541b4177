using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.Game
{
	/// <summary>
	/// Server-tunable world market values: the lowest level of an emulated trader and, per item
	/// tier, the trading canoe's time and price factor.
	/// </summary>
	public class WorldTradeDynamicConfig : IDeserializable
	{
		public int minTraderLevel = 1;
		public DynamicArray<float> tradingCanoeTierTime = new DynamicArray<float>();
		public DynamicArray<float> tradingCanoeTierFactor = new DynamicArray<float>();

		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
			info.Ref("minTraderLevel", ref minTraderLevel);
			PackValue value;
			if (info.Get("tradingCanoeTierTime", out value))
			{
				tradingCanoeTierTime.Clear();
				context.UnpackList(value, tradingCanoeTierTime);
			}
			if (info.Get("tradingCanoeTierFactor", out value))
			{
				tradingCanoeTierFactor.Clear();
				context.UnpackList(value, tradingCanoeTierFactor);
			}
		}
	}
}
