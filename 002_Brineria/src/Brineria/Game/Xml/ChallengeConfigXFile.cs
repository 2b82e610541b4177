/*
 * Fills a list of ChallengeConfig from document.Root using the converter assigned in the
 * constructor. Save writes nothing and returns false.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Brineria.Game;
    using Brineria.Game.Xml;
    
    public class ChallengeConfigXFile : XFile {
		
		public List<ChallengeConfig> challenges;

		public XDocument xml;
		public XConverter<ChallengeConfig> converter;

		public ChallengeConfigXFile() {
    		converter = ChallengeConfigXml.Default;
		}
		
		public override bool Load() {
		    // The existing list is cleared rather than replaced. Callers that hold it see the
		    // reloaded entries, and a repeated Load does not append duplicates.
		    if (challenges != null) {
		        challenges.Clear();
            }
            else {
                challenges = new List<ChallengeConfig>();
            }
    		converter.ToObjects(document.Root, challenges);
            return true;
		}
		
		public override bool Save() {
		    return false;
		}
    }
}
