/*
 * Wraps an XDocument that subclasses fill in Load and write out in Save, both reporting success as
 * a bool; disposing drops the document. The obsolete generic variant instead returns the loaded
 * value and holds no document.
 */
using System;
using System.Xml.Linq;
using BRARIMEX;

namespace Brineria.Xml
{
    public abstract class XFile : DisposableObject
    {
        protected XDocument document;

        public XDocument Document { get { return document; } set { document = value; } }

        public abstract bool Load();

        public abstract bool Save();

        protected XFile()
        {
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The document is cleared only on explicit disposal, not on a finalizer pass.
            if (disposing) { document = null; }
        }
    }

    [Obsolete("Use non-generic XFile instead")]
    public abstract class XFile<T> : DisposableObject
    {
        public abstract T Load();

        public abstract bool Save(T value);

        protected XFile()
        {
        }

        protected override void Dispose(bool disposing)
        {
        }
    }

}
