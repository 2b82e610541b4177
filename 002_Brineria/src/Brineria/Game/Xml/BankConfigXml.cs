/*
 * Loads Bank elements into PaymentBountyEntity purchase offers; writing is not supported and
 * throws. The price and SKU come from the attribute pair for the store that
 * GameEnv.ApplicationStore reports. The kid and adult flags become player conditions. Child Item
 * elements become the reward list through a GameEntityTransferXml whose attribute names are
 * changed to value, type and count.
 */
using System;
using System.Xml.Linq;
using Brineria.Xml;
using Brineria.ResourceSystem;

namespace Brineria.Game.Xml
{
	public class BankConfigXml : XConverter<PaymentBountyEntity>
	{
		protected static BankConfigXml defaultConverter;
		public XConverter<GameEntityTransfer> probableRewardItemXml;

		public BankConfigXml() : base("Bank") {
			this.probableRewardItemXml = new GameEntityTransferXml("Item") {
				xItemID = "value",
				xItemType = "type",
				xCount = "count"
			};
		}

		public XName xID= "id";
		public XName xTitle= "title";
		public XName xSCTitle= "sc_title";

		public XName xImage= "image";

		public XName xSCImage= "sc_image";

		public XName xAppleRealCost= "cost_real";

		public XName xGoogleRealCost = "cost_real_android";

		public XName xAmazonRealCost = "cost_real_amazon";

		public XName xAppleSku= "sku";

		public XName xGoogleSku= "sku_android";

		public XName xAmazonSku = "sku_amazon";

		public XName xPacktab = "packtab";

		public XName xSortId= "sort_id";

		public XName xForKids= "for_kids";

		public XName xForAdults= "for_adults";

		public XName xTags= "tags";

		public static BankConfigXml Default {
			get { return defaultConverter ?? (defaultConverter = new BankConfigXml()); }
		}

		public override PaymentBountyEntity ToObject(XElement xml) {
			var r = new PaymentBountyEntity();

			// The non-nullable int casts throw on a missing attribute, so id, packtab, sort_id and
			// the current store's cost are required. title and sc_title may be absent and then
			// read as null.
			r.id = (int) xml.Attribute(xID);
			r.Name = (string) xml.Attribute(xTitle);
			r.scTitle = (string) xml.Attribute(xSCTitle);
			r.image = this.ExtractUri(xml, this.xImage);
			r.scImage = this.ExtractUri(xml, this.xSCImage);

			// For a store not listed here, realCost and SKU keep the defaults of a new
			// PaymentBountyEntity.
			switch (GameEnv.ApplicationStore) {
				case AppStore.AppleStore:
					r.realCost = (int) xml.Attribute(xAppleRealCost);
					r.SKU = (string) xml.Attribute(xAppleSku);
					break;
				case AppStore.GooglePlay:
					r.realCost = (int) xml.Attribute(xGoogleRealCost);
					r.SKU = (string) xml.Attribute(xGoogleSku);
					break;
				case AppStore.Amazon:
					r.realCost = (int) xml.Attribute(xAmazonRealCost);
					r.SKU = (string) xml.Attribute(xAmazonSku);
					break;
			}

			r.packTab = (int) xml.Attribute(xPacktab);
			r.sortId = (int) xml.Attribute(xSortId);
			
			r.conditions = new BRARIMEX.Collections.DynamicArray<IGameConditionEntity>();
			// Both flags default to false. With both set, the offer carries both conditions.
			bool forKids = (bool?) xml.Attribute(xForKids) ?? false;
			if(forKids) {
				r.conditions.Add(PlayerCondition.IsKid());
			}
			bool forAdults = (bool?) xml.Attribute(xForAdults) ?? false;
			if(forAdults) {
				r.conditions.Add(PlayerCondition.IsAdult());
			}
			// A missing tags attribute becomes an empty string before it is split on spaces and
			// merged into r.tags with +=.
			r.tags += XmlFormat.Split((string) xml.Attribute(xTags) ?? string.Empty, ' ');
			
			r.rewards = this.probableRewardItemXml.ToDynamicArray(xml);
			return r;
		}

		public AssetUri ExtractUri(XElement xml, XName key) {
			var uriString = (string) xml.Attribute(key);
			// A missing or empty attribute gives AssetUri.Empty rather than being parsed.
			return string.IsNullOrEmpty(uriString) ? AssetUri.Empty : AssetUri.Parse(uriString);
		}

		public override XElement ToXml(PaymentBountyEntity value) {
			throw new NotSupportedException();
		}
	}
}
