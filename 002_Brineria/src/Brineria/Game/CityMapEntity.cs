/*
 * An island's config: its scene, territories keyed by int, camera placement and bounds, and a
 * price. As a commerce agent it offers that price and no reward.
 */
using System.Collections.Generic;
using Brineria.Data;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game
{
	/// <summary>
	/// An island as configured: its scene, territories, camera and what it costs to buy.
	/// </summary>
	public class CityMapEntity : ITableEntity<int>, IHaveID, IHaveName, IHaveTags, IHaveEntityStatus, ICommerceAgent
	{
		public string intro;
		public string view;
		public ObjectWithTags tags;
		public DynamicArray<IGameConditionEntity> conditions;
		public DynamicArray<GameEntityCount> price;
		public TransformEntity cameraPosition;
		public Bounds cameraBounds;

		public CityMapEntity()
		{
			// Territories starts as an empty dictionary rather than null.
			Territories = new Dictionary<int, TerritoryEntity>();
		}

		public int ID { get; set; }

		public string SceneName { get; set; }

		public string Name { get; set; }

		public EntityStatus EntityStatus { get; set; }

		public Dictionary<int, TerritoryEntity> Territories { get; set; }

		public int PrimaryKey { get { return ID; } }

		public IObjectWithTags Tags { get { return tags; } }

		public void GetPrice(DynamicArray<GameEntityCount> buffer)
		{
			// A null price adds nothing. Otherwise each entry is appended, and the buffer is not
			// cleared first.
			if (price == null) return;
			for (int i = 0; i < price.size; i++)
				buffer.Add(price.array[i]);
		}

		/// <summary>
		/// An island gives no reward, so the buffer is left as it was.
		/// </summary>
		public void GetReward(DynamicArray<GameEntityTransfer> buffer)
		{
		}
	}
}
