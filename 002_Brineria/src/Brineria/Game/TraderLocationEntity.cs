using BRARIMEX;

namespace Brineria.Game
{
	/// <summary>
	/// One city a trader visits, with how long it stays (visitTime) and how long until it comes
	/// back (cooldownTime), in seconds.
	/// </summary>
	public class TraderLocationEntity : IHaveID
	{
		public int cityID;
		public RangeInt32 visitTime;
		public RangeInt32 cooldownTime;

		public int ID { get; set; }

		public CityMapEntity CityMapEntity
		{
			get { return GameData.Cities.GetByID(cityID); }
		}
	}
}
