/*
 * Typed properties each read one key through the indexer and convert it with Int32; Category casts
 * that number to BuildingClass. Copy replaces the whole map with another entity's values.
 */
using System.Collections.Generic;
using BRARIMEX;
using CityBuilder.Buildings.Data;

namespace Brineria.Game
{
	/// <summary>
	/// A building's numeric settings as read from its "key~value" list; a missing key reads 0.
	/// </summary>
	public class BuildSettingsEntity : IHaveID
	{
		protected readonly Dictionary<string, ValueUnion> values = new Dictionary<string, ValueUnion>();

		public ValueUnion this[string key]
		{
			get
			{
				ValueUnion value;
				// The result of TryGetValue is ignored: on a miss, value keeps its default, and
				// that default is what a missing key returns.
				values.TryGetValue(key, out value);
				return value;
			}
			// Setting a key overwrites any earlier value for it.
			set { values[key] = value; }
		}

		protected int Int32(string key)
		{
			return this[key].Int32;
		}

		public int ID { get { return Int32("ID"); } }

		public int Level { get { return Int32("Level"); } }

		public BuildingClass Category { get { return (BuildingClass)Int32("Category"); } }

		public int MinFloors { get { return Int32("MinFloors"); } }

		public int MaxFloors { get { return Int32("MaxFloors"); } }

		public int CollectMoney { get { return Int32("CollectMoney"); } }

		public int CollectTime { get { return Int32("CollectTime"); } }

		public int CollectXP { get { return Int32("CollectXP"); } }

		public int ContractPrice { get { return Int32("ContractPrice"); } }

		public int MoneyPrice { get { return Int32("MoneyPrice"); } }

		public int CoinsPrice { get { return Int32("CoinsPrice"); } }

		public int RequiredQuestID { get { return Int32("RequiredQuestID"); } }

		public int Ecology { get { return Int32("Ecology"); } }

		public int Electricity { get { return Int32("Electricity"); } }

		public int Residents { get { return Int32("Residents"); } }

		public int People { get { return Int32("People"); } }

		/// <summary>
		/// Takes over every value of the other settings.
		/// </summary>
		public void Copy(BuildSettingsEntity other)
		{
			// Clearing first means keys missing from other do not survive; a null other leaves
			// these settings empty.
			values.Clear();
			if (other == null) return;
			foreach (var pair in other.values)
				values[pair.Key] = pair.Value;
		}
	}
}
