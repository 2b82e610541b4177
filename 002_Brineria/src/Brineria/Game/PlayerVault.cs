/*
 * Gives a player a vault whose payment history is saved under the key "history". Loading fills the
 * same history instance, and Reset clears it. The readonly field means the history object is
 * created once and never replaced.
 */
using Brineria.Game;
using Brineria.Game.Events;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Serialization;
using UnityEngine;
using Component = Brineria.Game.Player.Component;
using ISerializationContext = BRARIMEX.Serialization.ISerializationContext;

namespace Brineria.Game
{
	public class PlayerVault : Player.Component, IResetable, IDeserializable, ISerializeable
	{
		public readonly PlayerVaultHistory history;

		private PlayerVault() : this(null)
		{
		}

		public PlayerVault(Player player) : base(player)
		{
			history = new PlayerVaultHistory();
		}

		public void Serialize(IPackWriteOnly info, ISerializationContext context)
		{
			info["history"] = context.Serialize(history);
		}

		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
			context.Deserialize(info["history"], history);
		}

		public void Reset()
		{
			history.Reset();
		}
	}
}
