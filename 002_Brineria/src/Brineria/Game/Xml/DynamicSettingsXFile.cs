/*
 * Maps document.Root to one DynamicSettingsEntity through DynamicSettingsXml.Default. Each Load
 * replaces the field, and Save returns false.
 */
namespace Brineria.Game.Xml {
    using Brineria.Game;
    using Brineria.Xml;
    using Brineria.Game.Xml;
    
    public class DynamicSettingsXFile : XFile {
		
		public DynamicSettingsEntity dynamicSettings;

		
		public DynamicSettingsXFile() {
		}
		
		public override bool Load() {
		    dynamicSettings = DynamicSettingsXml.Default.ToObject(document.Root);
            return true;	
		}
		
		public override bool Save() {
		    return false;
		}

    }
}
