/*
 * Stores a player's payment entries in a list that is saved under "payments", unpacked into the
 * existing list on load and cleared on Reset. Each entry writes its product ID, currency, price
 * and Unix time under fixed keys and reads them back.
 */
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Serialization;

namespace Brineria.Game
{
	public class PlayerVaultHistory : IResetable, IDeserializable, ISerializeable
	{
		public readonly IList<PlayerPaymentEntry> payments;

		public PlayerVaultHistory()
		{
			payments = new List<PlayerPaymentEntry>();
		}

		public void Add(PlayerPaymentEntry entry)
		{
			payments.Add(entry);
		}

		public void Serialize(IPackWriteOnly info, ISerializationContext context)
		{
			info["payments"] = context.SerializeList(payments);
		}

		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
			context.UnpackList(info["payments"], payments);
		}

		public void Reset()
		{
			payments.Clear();
		}
	}

	public struct PlayerPaymentEntry : IDeserializable, ISerializeable
	{
		public string productID;
		public string currency;
		public double price;
		public long unixTime;

		public void Serialize(IPackWriteOnly info, ISerializationContext context)
		{
			info["product_id"] = productID;
			info["currency"] = currency;
			info["price"] = price;
			info["unix_time"] = unixTime;
		}

		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
			// Each field is passed by reference so the read updates it in place. The key strings
			// must match the ones Serialize writes.
			PackUtils.Ref(info, "product_id", ref productID);
			PackUtils.Ref(info, "currency", ref currency);
			PackUtils.Ref(info, "price", ref price);
			PackUtils.Ref(info, "unix_time", ref unixTime);
		}
	}
}
