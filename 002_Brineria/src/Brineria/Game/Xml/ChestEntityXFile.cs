/*
 * Fills a list of ChestEntity from document.Root through ChestEntityXml.Default, which the
 * constructor stores in converter. Save does nothing and returns false.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Brineria.Game;
    using Brineria.Game.Xml;
    
    public class ChestEntityXFile : XFile {
		
		public List<ChestEntity> chestEntities;

		public XDocument xml;
		public XConverter<ChestEntity> converter;

		public ChestEntityXFile() {
    		converter = ChestEntityXml.Default;
		}
		
		public override bool Load() {
		    // Clearing instead of reallocating keeps the same list instance across loads and stops
		    // repeated loads from piling up entries.
		    if (chestEntities != null) {
		        chestEntities.Clear();
            }
            else {
                chestEntities = new List<ChestEntity>();
            }
    		converter.ToObjects(document.Root, chestEntities);
            return true;
		}
		
		public override bool Save() {
		    return false;
		}
    }
}
