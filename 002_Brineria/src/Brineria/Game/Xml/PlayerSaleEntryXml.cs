/*
 * Converts PlayerSaleEntry objects to and from XML elements, reusing GameEntityCountXml for the
 * item and count on the same element and adding a price attribute.
 */
using System;
using System.Xml.Linq;

using Brineria.Xml;

namespace Brineria.Game.Xml{
public class PlayerSaleEntryXml : XConverter<PlayerSaleEntry>{
	public static readonly PlayerSaleEntryXml Default = new PlayerSaleEntryXml();
	public PlayerSaleEntryXml() : this("SaleEntry") { }
	public XName xPrice = "price";
	
	public PlayerSaleEntryXml(XName name) : base (name) { }
	
	
	public override PlayerSaleEntry ToObject( XElement xml ){
		var entry = GameEntityCountXml.Default.ToObject(xml);
		var obj = new PlayerSaleEntry(){
			count = entry.count,
			price = (int?)xml.Attribute(xPrice) ?? 0
		};
		obj.SetItem( entry.entity );
		return obj;
	}
	
	public override XElement ToXml( PlayerSaleEntry value ){
		XElement xml = new XElement(XName);
		// Item and count are written onto this element so ToObject can read them back from it.
		GameEntityCountXml.Default.WriteToXml(xml, value.ItemCount);
		xml.Add( new XAttribute(xPrice, value.price) );
		return xml;
	}
}
}
