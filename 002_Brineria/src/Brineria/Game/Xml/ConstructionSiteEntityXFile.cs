/*
 * Fills a list of ConstructionSiteEntity from document.Root through
 * ConstructionSiteEntityXml.Default. Save writes nothing and returns false.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Brineria.Game;
    using Brineria.Game.Xml;
    using CityBuilder.Buildings.Wrappers;
    
    public class ConstructionSiteEntityXFile : XFile {
		
		public List<ConstructionSiteEntity> constructionSites;
		
		public XDocument xml;

		public ConstructionSiteEntityXFile() {
		}
		
		public override bool Load() {

		    // One list instance is kept: it is cleared if already loaded and created on the first
		    // Load, so a second Load replaces the entries rather than appending to them.
		    if (constructionSites != null) {
		        constructionSites.Clear();
            }
            else {
                constructionSites = new List<ConstructionSiteEntity>();
            }

		    // The converter is fetched on each call instead of being kept in a field.
		    var converter = ConstructionSiteEntityXml.Default;
		    converter.ToObjects(document.Root, constructionSites);
            return true;
		}
		
		public override bool Save() {
		    return false;
		}
    }
}
