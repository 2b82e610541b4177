using Brineria.Data;
using Brineria.ResourceSystem;
using BRARIMEX.Serialization;

namespace Brineria.Game
{
	/// <summary>
	/// A buff as configured; data holds every attribute of its XML element for the kinds that read
	/// extra values (e.g. BUILDING_ID, JOB_ID).
	/// </summary>
	public class BuffEntity : ITableEntity<int>, IHaveID, IHaveName, IHaveTags
	{
		public ObjectWithTags tags;
		public BuffAffect affect;
		public BuffState uiTrigger;
		public string hintValue;
		public AssetUri hintIcon;
		public string nextLevelValue;
		public IPackObject data;

		public int ID { get; set; }

		public string Name { get; set; }

		public BuffType Type { get; set; }

		public int PrimaryKey { get { return ID; } }

		public IObjectWithTags Tags { get { return tags; } }

		/// <summary>
		/// The config's value as shown to the player, rounded to a whole number.
		/// </summary>
		public string GetViewValue(BuffConfig config)
		{
			return config == null ? string.Empty : config.Int32Value.ToString();
		}
	}
}
