/*
 * Loads two lists from different child elements of document.Root: effects from the Effects element
 * and effect events from the EffectEvents element. Save returns false.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using System.Collections.Generic;
    using Brineria.Game.Xml;
    using Brineria.Game;
    using BRARIMEX;
    
    public class EffectsXFile : XFile {
		
		public List<EffectEntity> effects;
		public List<EffectEventEntity> effectEvents;

		
		public EffectsXFile() {
		}
		
		public override bool Load() {

		    // Both lists are reused across loads, and each is emptied before it is refilled.
		    if (effects != null) {
		        effects.Clear();
            }
            else {
                effects = new List<EffectEntity>();
            }

		    if (effectEvents != null) {
		        effectEvents.Clear();
            }
            else {
                effectEvents = new List<EffectEventEntity>();
            }

    		// Each converter gets only its own named child of the root, not the root itself, so
    		// the two kinds of record are read from separate sections.
    		EffectXml.Default.ToObjects(document.Root.Element("Effects"), effects);
    		EffectEventXml.Default.ToObjects(document.Root.Element("EffectEvents"), effectEvents);
            return true;
		}
		
		public override bool Save() {
		    return false;
		}
		
    }
}
