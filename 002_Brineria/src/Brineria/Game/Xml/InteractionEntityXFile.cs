/*
 * Converts between an XML document of interactions and a list of interaction entities; LoadAll and
 * SaveAll each run a short-lived instance so a caller can go from a string to a list, or from a
 * list to a document rooted at Interactions, in one call.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class InteractionEntityXFile : XFile
    {
        public InteractionEntityXFile()
        {
        }

        public List<InteractionEntity> interactions;
        /// <summary>
        /// Holds the document built by Save; Load reads from document instead.
        /// </summary>
        public XDocument xml;

        public override bool Load()
        {
            if(interactions != null)
                interactions.Clear();
            else
                interactions = new List<InteractionEntity>();

            var converter = InteractionEntityXml.Default;
            converter.ToObjects(document.Root, interactions);

            return true;
        }

        public override bool Save()
        {
            xml = new XDocument(new XElement("Interactions"));
            InteractionEntityXml.Default.SerializeTo(xml, interactions);
            return true;
        }

        public static List<InteractionEntity> LoadAll(string xml)
        {
            using(var xfile = new InteractionEntityXFile())
            {
                // Parse throws on malformed text before Load runs.
                xfile.Document = XDocument.Parse(xml);
                xfile.Load();
                return xfile.interactions;
            }
        }

        public static XDocument SaveAll(List<InteractionEntity> list)
        {
            using(var xfile = new InteractionEntityXFile())
            {
                // The caller's list is assigned directly, not copied.
                xfile.interactions = list;
                xfile.Save();
                return xfile.xml;
            }
        }
    }
}
