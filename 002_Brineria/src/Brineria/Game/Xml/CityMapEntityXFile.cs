/*
 * Fills a list of CityMapEntity from document.Root using CityMapEntityXml.Default, which is
 * fetched at each Load rather than stored. Save returns false without writing.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using System.Collections.Generic;
    using BRARIMEX;
    using Brineria.Game;
    using Brineria.Game.Xml;
    
    public class CityMapEntityXFile : XFile {
		
		public List<CityMapEntity> cityEntities;

		public CityMapEntityXFile() {
		}

		
		public override bool Load() {

		    // The list instance survives reloads: it is cleared when present and created only on
		    // the first Load, so entries are replaced, not appended.
		    if (cityEntities != null) {
		        cityEntities.Clear();
            }
            else {
		        cityEntities = new List<CityMapEntity>();
            }

		    var converter = CityMapEntityXml.Default;
		    converter.ToObjects(document.Root, cityEntities);
            return true;
		}
		
		public override bool Save() {
		    return false;
		}		
    }
}
