/*
 * Reads a Dialog element into a DialogEntity. The id and space-separated tags come from
 * attributes, and each speech comes from a child element parsed by SpeechEntityXml.Default.
 */
using System.Xml.Linq;
using BRARIMEX;
using BRARIMEX.Collections;

using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class DialogEntityXml : XConverter<DialogEntity>
    {
        protected static DialogEntityXml defaultConverter;
        public DialogEntityXml()
            : this("Dialog")
        {

        }
        public XName xID = "id";
        public XName xTags = "tags";
        public DialogEntityXml(string name)
            : base(name)
        {

        }
        public static DialogEntityXml Default { get { return defaultConverter ?? (defaultConverter = new DialogEntityXml()); } }

        public override DialogEntity ToObject(XElement xml)
        {
            DialogEntity dialogEntity = new DialogEntity();
            dialogEntity.ID = xml.Attribute(xID).AsInt() ?? 0;
            // A null speech array is replaced with an empty one. A missing id gives 0, and a
            // missing tags attribute is parsed as an empty string.
            dialogEntity.speeches = XConverterExtensions.ToDynamicArray<SpeechEntity>(SpeechEntityXml.Default, xml) ?? new DynamicArray<SpeechEntity>();
            dialogEntity.tags = ObjectWithTags.Parse((string)xml.Attribute(xTags) ?? string.Empty, ' ');
            return dialogEntity;
        }
    }
}
