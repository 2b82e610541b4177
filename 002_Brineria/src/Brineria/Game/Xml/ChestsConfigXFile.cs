/*
 * Reads a single ChestsConfig from document.Root. Saving is not supported, and Save returns false.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using System.Xml.Linq;
    using Brineria.Game;
    using Brineria.Game.Xml;
    
    public class ChestsConfigXFile : XFile {
		
		public ChestsConfig chestsConfig;

		public XDocument xml;
		public XConverter<ChestsConfig> converter;

		public ChestsConfigXFile() {
    		converter = ChestsConfigXml.Default;
		}
		
		public override bool Load() {
		    // Only the one object returned by ToFirstObject is kept, and the field is replaced on
		    // every Load.
		    chestsConfig = converter.ToFirstObject(document.Root);
            return true;
		}
		
		public override bool Save() {
		    return false;
		}
    }
}
