/*
 * Reads DialogEntity records from document.Root into dialogEntities using the converter assigned
 * in the constructor. Save is not supported and returns false.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Brineria.Game;
    using Brineria.Game.Xml;
    
    public class DialogEntityXFile : XFile {
		
		public List<DialogEntity> dialogEntities;

		public XDocument xml;
		public XConverter<DialogEntity> converter;

		
		public DialogEntityXFile() {
    		converter = DialogEntityXml.Default;
		}
		
		public override bool Load() {
		    // The list instance is kept across loads and emptied before filling, so each Load
		    // reflects only the current document.
		    if (dialogEntities != null) {
		        dialogEntities.Clear();
            }
            else {
                dialogEntities = new List<DialogEntity>();
            }
    		converter.ToObjects(document.Root, dialogEntities);
            return true;
		}
		
		public override bool Save() {
		    return false;
		}
    }
}
