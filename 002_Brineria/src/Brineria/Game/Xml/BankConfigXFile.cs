/*
 * Turns the children of document.Root into a list of PaymentBountyEntity through the converter set
 * in the constructor. Loading only goes one way, because Save writes nothing and returns false.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using System.Xml.Linq;
    using System.Collections.Generic;
    using Brineria.Game.Xml;
    using Brineria.Game;
    
    public class BankConfigXFile : XFile {
		
		public List<PaymentBountyEntity> bankConfig;
		
		public XDocument xml;
		public XConverter<PaymentBountyEntity> converter;

		public BankConfigXFile() {
    		converter = BankConfigXml.Default;
		}
		
		public override bool Load() {
		    // Each call assigns a new list from ToObjectList, so a list a caller kept from an
		    // earlier Load is not changed.
		    bankConfig = converter.ToObjectList(document.Root);
            return true;
		}
		
		public override bool Save() {
		    return false;
		}
    }
}
