/*
 * Holds a root element used as a template for saving and a loaded document for reading. Load
 * stores or parses a document, Save wraps given elements in a copy of the root, and GetObjects
 * converts the loaded root, so Load must run before enumerating it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using BRARIMEX;

namespace Brineria.Xml {
    [System.Obsolete("Use XFile instead")]
    public class XStructure : DisposableObject {
        public XElement root;
        public XDocument document;

        public XStructure(XName rootName) {
            root = new XElement(rootName);
        }

        public void Load(string xml) {
            Load(XDocument.Parse(xml));
        }

        public virtual void Load(XDocument doc) {
            document = doc;
        }

        public virtual XDocument Save(params XElement[] elements) {
            // Copying keeps the shared root template free of added children between saves.
            XElement node = new XElement(root);
            node.Add(elements);
            return new XDocument(node);
        }

        public IEnumerable<T> GetObjects<T>(XConverter<T> converter) {
            // Deferred by yield, so the document is read only when enumeration starts.
            foreach (var obj in converter.ToObjects(document.Root))
            {
                yield return obj;
            }
        }

        protected override void Dispose (bool disposing)
        {
            document = null;
            root = null;
        }
    }
}
