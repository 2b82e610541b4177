/*
 * Reads one DynamicConfig from document.Root using BynamicConfigXml.Default, which the constructor
 * stores in converter. Save returns false.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using System.Xml.Linq;
    using Brineria.Game;
    using Brineria.Game.Xml;
    
    public class DynamicConfigXFile : XFile {

		public DynamicConfig dynamicConfig;
		
		public XDocument xml;
		public XConverter<DynamicConfig> converter;
    	
		public DynamicConfigXFile() {
    		converter = BynamicConfigXml.Default;
		}

		public override bool Load() {
		    // The whole root element maps to one object, which replaces any earlier dynamicConfig.
		    dynamicConfig = converter.ToObject(document.Root);
            return true;
		}
		
		public override bool Save() {
		    return false;
		}

    }
}
