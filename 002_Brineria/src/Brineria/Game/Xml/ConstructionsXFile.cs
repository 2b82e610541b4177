/*
 * Loads BuildingEntity records from document.Root into constructions and drops the list on
 * disposal. Save returns false.
 */
namespace Brineria.Game.Xml {
    using Brineria.Game.Xml;
    using BRARIMEX;
    using Brineria.Xml;
    using System.Collections.Generic;
    using System;
    using Brineria.Game;
    using Brineria.Game.Xml;
    
    [Serializable]
    public class ConstructionsXFile : XFile {
		
		public List<BuildingEntity> constructions;

		
		public ConstructionsXFile() {
		}
		
		public override bool Load() {
		    // The same list is reused across loads and emptied first, so entries are not
		    // duplicated.
		    if (constructions != null) {
		        constructions.Clear();
            }
            else {
                constructions = new List<BuildingEntity>();
            }

    		BuildingXml.Default.ToObjects(document.Root, constructions);
            return true;
		}
		
		public override bool Save() {
		    return false;
		}
		
		/// <summary>
		/// Base disposal runs first in both cases. The list is set to null only when disposing is
		/// true; with false the method returns straight after the base call.
		/// </summary>
		protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
		    if (!disposing) {
		        return;
            }
            
            constructions = null;
		}
    }
}
