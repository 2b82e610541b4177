using BRARIMEX.Serialization;

namespace Brineria.Game
{
	/// <summary>
	/// Speed-up price curve read by GameBalance.GetTimeCoinsPrice: free up to freeTime seconds, then
	/// per started minute with the coef1 reduction past time0 and the coef2 one past time1 (minutes).
	/// </summary>
	public class SpeedupFormulaDynamicConfig : IDeserializable
	{
		public int freeTime;
		public int time0;
		public int time1;
		public float coef1;
		public float coef2;

		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
			info.Ref("freeTime", ref freeTime);
			info.Ref("time0", ref time0);
			info.Ref("time1", ref time1);
			info.Ref("coef1", ref coef1);
			info.Ref("coef2", ref coef2);
		}
	}
}
