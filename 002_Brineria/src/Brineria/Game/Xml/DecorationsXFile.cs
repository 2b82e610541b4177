/*
 * Fills a list of BuildingDecorEntity from document.Root through BuildingDecorEntityXml.Default.
 * Save returns false and writes nothing.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using System.Collections.Generic;
    using BRARIMEX;
    using Brineria.Game;
    using Brineria.Game.Xml;
    
    public class DecorationsXFile : XFile {
	    public List<BuildingDecorEntity> decorations;
		
		public DecorationsXFile() {
		}

		
		public override bool Load() {

		    // The list is cleared if present and created on the first Load, so reloading replaces
		    // the entries instead of adding to them.
		    if (decorations != null) {
		        decorations.Clear();
            }
            else {
		        decorations = new List<BuildingDecorEntity>();
            }

		    var converter = BuildingDecorEntityXml.Default;
		    converter.ToObjects(document.Root, decorations);
            return true;
		}
		
		public override bool Save() {
		    return false;
		}		
    }
}
