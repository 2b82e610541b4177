/*
 * Keeps a raw pack of dynamic settings and typed sections filled from it. Deserialize copies the
 * incoming data into the pack and then unpacks each section from that pack. GetValue and
 * TryGetValue read raw keys from the pack.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using BRARIMEX.Extensions;
using Brineria.ResourceSystem;
using Object = UnityEngine.Object;

namespace Brineria.Game
{
	public class DynamicConfig : IDeserializable
	{
		public readonly IPackObject pack;
		
		public VillageTradesDynamicConfig villageTrades;
		public ChallangeDynamicConfig challangeConfig;
		public SpeedupFormulaDynamicConfig speedupFormula;
		public WorldTradeDynamicConfig worldTrades;
		public ExchangeDynamicConfig exchange;
		public PlayerDynamicConfig player;
		public LockDynamicConfig locks;
		public UserCohortsConfig userCohorts;

		/// <summary>
		/// Calling Clear here builds the first set of section objects, so they exist before any
		/// Deserialize call.
		/// </summary>
		public DynamicConfig()
		{
			pack = new PackDictionary();
			Clear();
		}

		public PackValue GetValue(string key)
		{
			return pack[key];
		}

		public bool TryGetValue(string key, out PackValue value)
		{
			return PackUtils.Get(pack, key, out value);
		}

		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{	
			info.CopyTo(pack);

			context.Unpack(pack, villageTrades);
			context.Unpack(pack, challangeConfig);
			context.Unpack(pack, speedupFormula);
			context.Unpack(pack, worldTrades);
			context.Unpack(pack, exchange);
			context.Unpack(pack, player);
			context.Unpack(pack, locks);
			context.Unpack(pack, userCohorts);
		}

		/// <summary>
		/// Empties the pack and replaces every section with a new default object; references held
		/// to the old sections keep their old data.
		/// </summary>
		public void Clear()
		{
			pack.Clear();

			villageTrades = new VillageTradesDynamicConfig();
			challangeConfig = new ChallangeDynamicConfig();
			speedupFormula = new SpeedupFormulaDynamicConfig();
			worldTrades = new WorldTradeDynamicConfig();
			exchange = new ExchangeDynamicConfig();
			player = new PlayerDynamicConfig();
			locks = new LockDynamicConfig();
			userCohorts = new UserCohortsConfig();
		}
	}
}
