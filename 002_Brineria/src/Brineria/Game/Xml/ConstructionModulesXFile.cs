/*
 * Loads BuildingModuleEntity records from document.Root and, unlike most loaders here, can also
 * write them back. Save rebuilds Document with a Modules root and serializes the list into it.
 */
namespace Brineria.Game.Xml {
    using Brineria.Game.Xml;
    using BRARIMEX;
    using Brineria.Xml;
    using System.Xml.Linq;
    using System.Collections.Generic;
    using System;
    using Brineria.Game;
    using Brineria.Game.Xml;
    
    [Serializable]
    public class ConstructionModulesXFile : XFile {
		
		public List<BuildingModuleEntity> modules;

		public ConstructionModulesXFile() {
		}
		
		public override bool Load() {
		    // The list is reused across loads and cleared first, so a repeated Load does not
		    // duplicate modules.
		    if (modules != null) {
		        modules.Clear();
            }
            else {
                modules = new List<BuildingModuleEntity>();
            }

    		BuildingModuleEntityXml.Default.ToObjects(document.Root, modules);
            return true;
		}
		
		public override bool Save() {
            // A new document is built on each Save, so nothing from the loaded document carries
            // over into it.
            Document = new XDocument(
                new XElement("Modules")
            );
            // Serializes modules as it stands at call time, adding the elements under the new
            // Modules root.
            BuildingModuleEntityXml.Default.SerializeTo(Document.Root, modules);
            return true;
		}

    }
}
