/*
 * Round-trips game data through several serialization paths: the pack-based SerializationContext,
 * XML through ToXml and XmlUtils, the resource router's own serialization context, XPackConverter
 * for a single element, ValueUnion parsing and PackJson. Each test builds its input in memory and
 * checks that what it reads back matches.
 */
using System.IO;
using System.Text;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using Brineria.Game;
using Brineria.Xml;
using Xunit;

namespace Brineria.Tests.Foundation
{
	public class SerializationTests
	{
		[Fact]
		public void PaymentHistorySurvivesAPackRoundTrip()
		{
			// Two entries that differ in every field, so the checks below can tell whether both
			// their order and each field survive.
			var history = new PlayerVaultHistory();
			history.Add(new PlayerPaymentEntry { productID = "coins_small", currency = "EUR", price = 1.99, unixTime = 1700000000L });
			history.Add(new PlayerPaymentEntry { productID = "coins_big", currency = "USD", price = 9.99, unixTime = 1700000500L });

			var context = new SerializationContext();
			var pack = context.Pack(history);

			var loaded = new PlayerVaultHistory();
			// Unpack fills an existing instance rather than returning a new one, and it reads with
			// the same context that packed.
			context.Unpack(pack, loaded);

			Assert.Equal(2, loaded.payments.Count);
			Assert.Equal("coins_small", loaded.payments[0].productID);
			Assert.Equal("USD", loaded.payments[1].currency);
			Assert.Equal(9.99, loaded.payments[1].price);
			Assert.Equal(1700000500L, loaded.payments[1].unixTime);
		}

		[Fact]
		public void PaymentHistoryReadsBackFromXmlAsTheTypeAskedFor()
		{
			var history = new PlayerVaultHistory();
			history.Add(new PlayerPaymentEntry { productID = "coins_small", currency = "EUR", price = 1.99, unixTime = 1700000000L });
			var xml = history.ToXml();

			object loaded;
			// The XML string becomes UTF-16 bytes in memory and is read with the target type given
			// explicitly; the check that follows asserts the result has that type.
			using (var stream = new MemoryStream(Encoding.Unicode.GetBytes(xml)))
				loaded = XmlUtils.FromXml(stream, typeof(PlayerVaultHistory));

			var read = Assert.IsType<PlayerVaultHistory>(loaded);
			Assert.Equal("coins_small", Assert.Single(read.payments).productID);
		}

		[Fact]
		public void NothingWrittenGivesNoPack()
		{
			var context = new SerializationContext();
			// An empty history gives a null pack, not an empty one.
			Assert.Null(context.Pack(new PlayerVaultHistory()));
		}

		[Fact]
		public void SavedRouterRestoresItsProfiles()
		{
			var router = new Brineria.ResourceSystem.ResourceProviderRouter();
			router.resourceProfile = new Brineria.ResourceSystem.ResourceProviderProfile { name = "default" };
			router.resourceProfile.queue.Add(Brineria.ResourceSystem.UnityResourceProvider.Default);
			router.packsProfile = new Brineria.ResourceSystem.ResourceProviderProfile { name = "packs" };
			router.packsProfile.queue.Add(new Brineria.ResourceSystem.ProxyProvider { name = "mirror" });

			// The router is written and read back in one step. The shared default Unity provider
			// must come back as the same instance, while the proxy comes back as a new object
			// identified by its type and name.
			var restored = new Brineria.ResourceSystem.Serialization.ResourceProviderRouterContext(router).ToObject();

			Assert.Equal("default", restored.resourceProfile.name);
			Assert.Same(Brineria.ResourceSystem.UnityResourceProvider.Default, Assert.Single(restored.resourceProfile.queue));
			Assert.Equal("packs", restored.packsProfile.name);
			Assert.Equal("mirror", Assert.IsType<Brineria.ResourceSystem.ProxyProvider>(Assert.Single(restored.packsProfile.queue)).name);
		}

		[Fact]
		public void PackIsSerializedAsACopyOfItsValues()
		{
			var pack = PackFactory.Create();
			pack["level"] = 7;
			pack["name"] = "harbour";

			var context = new SerializationContext();
			var copy = context.Serialize(pack).AsPackObject();

			// The serialized pack is a separate object that holds equal values.
			Assert.NotSame(pack, copy);
			Assert.Equal(7, copy["level"].AsInt32());
			Assert.Equal("harbour", copy["name"].AsText());
		}

		[Fact]
		public void PaymentWithSeveralFieldsIsWrittenToAnElementAndReadBack()
		{
			var converter = new XPackConverter<PlayerPaymentEntry>("Payment");
			var entry = new PlayerPaymentEntry { productID = "coins_small", currency = "EUR", price = 1.99, unixTime = 1700000000L };

			var xml = converter.ToXml(entry);

			Assert.NotNull(xml);
			// The productID field is written as the product_id attribute.
			Assert.Equal("coins_small", (string)xml.Attribute("product_id"));
			var read = converter.ToObject(xml);
			Assert.Equal("EUR", read.currency);
			Assert.Equal(1.99, read.price);
			Assert.Equal(1700000000L, read.unixTime);
		}

		[Fact]
		public void WholeNumberAboveTheIntRangeIsReadAsAnUnsignedValue()
		{
			BRARIMEX.ValueUnion value;
			// 3,000,000,000 is above int.MaxValue (2,147,483,647) but below uint.MaxValue
			// (4,294,967,295), so the parse yields the UInt32 member.
			Assert.True(BRARIMEX.ValueUnion.TryParse("3000000000", out value));
			Assert.Equal(3000000000u, value.UInt32);
		}

		[Fact]
		public void JsonArrayIsRefusedWhereAnObjectIsRead()
		{
			// A top-level JSON array throws, even when its one element is shaped like a history.
			Assert.Throws<System.InvalidCastException>(() => PackJson.ToObject<PlayerVaultHistory>("[{\"payments\": []}]"));
		}
	}
}
