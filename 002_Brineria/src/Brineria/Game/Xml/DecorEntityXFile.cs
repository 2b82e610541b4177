/*
 * Converts between XML and a list of DecorEntity in both directions. Load fills decorEntities from
 * document.Root, and Save builds a new document with a Decors root and stores it in the xml field.
 * LoadAll and SaveAll wrap these two for one-shot use on a temporary instance that is disposed
 * afterwards.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using System.Xml.Linq;
    using System.Collections.Generic;
    using Brineria.Game.Xml;
    using Brineria.Game.Config;
    
    public class DecorEntityXFile : XFile {
		
		public List<DecorEntity> decorEntities;
		
		public XDocument xml;

		public DecorEntityXFile() {
		}
		
		public override bool Load() {

		    // The list is reused across loads and emptied first, so entries do not pile up.
		    if (decorEntities != null) {
		        decorEntities.Clear();
            }
            else {
                decorEntities = new List<DecorEntity>();
            }

		    var converter = DecorEntityXml.Default;
		    converter.ToObjects(document.Root, decorEntities);
            return true;
		}
		
		public override bool Save() {
            // Save writes into the xml field, not into Document, and that field is what SaveAll
            // returns.
            xml = new XDocument(
                new XElement("Decors")
            );

            DecorEntityXml.Default.SerializeTo(xml.Root, decorEntities);
            return true;
		}
		
		/// <summary>
		/// Parses the text, assigns the result to Document, runs Load and returns the list Load
		/// filled. The temporary file object is disposed when the using block exits.
		/// </summary>
		public static List<DecorEntity> LoadAll(string xml) {
		    using(var file = new DecorEntityXFile()) {
		        file.Document = XDocument.Parse(xml);
		        file.Load();
		        return file.decorEntities;
            }
		}
		
		/// <summary>
		/// Hands the caller's list to a temporary file object and returns the document Save built.
		/// The list is used as given, not copied.
		/// </summary>
		public static XDocument SaveAll(List<DecorEntity> list) {
		    using(var file = new DecorEntityXFile()) {
		        file.decorEntities = list;
		        file.Save();
		        return file.xml;
            }
		}
    }
}
