/*
 * Reads a Speech element into a SpeechEntity. The profile id, reaction, text key, alignment and
 * button settings are attributes. The focus target is read from the same element by a
 * GameEntityXml whose attribute names are changed to focus_on_char and focus_on_char_id.
 */
using System.Xml.Linq;
using Brineria.Xml;
using Brineria.Game.Xml;

namespace Brineria.Game.Xml
{
public class SpeechEntityXml : XConverter<SpeechEntity>
{
        protected static SpeechEntityXml defaultConverter;


        public GameEntityXml focusTargetConverter;
        public SpeechEntityXml()
            : this("Speech")
        {

        }
        public XName xProfID = "prof_id";
        public XName xReaction = "reaction";
        public XName xAlign = "align";
        public XName xText = "text";
        public XName xShowButton = "btn_enable";
        public XName xButtonText = "btn_text";
        public XName xButtonType = "btn_type";
        public SpeechEntityXml(string name)
            : base(name)
        {
            // The converter is a public field created per instance, so every caller of Default
            // shares the same focus converter.
            focusTargetConverter = new GameEntityXml()
            {
                xType = "focus_on_char",
                xID = "focus_on_char_id",
            };

        }
        public static SpeechEntityXml Default { get { return defaultConverter ?? (defaultConverter = new SpeechEntityXml()); } }

        public override SpeechEntity ToObject(XElement xml)
        {
            SpeechEntity entity = new SpeechEntity();
            entity.profID = xml.Attribute(xProfID).AsInt() ?? 0;
            entity.reaction = (string)xml.Attribute(xReaction) ?? string.Empty;
            entity.textKey = (string)xml.Attribute(xText) ?? string.Empty;
            entity.align = (DialogAlign)(xml.Attribute(xAlign).AsInt() ?? 0);
            entity.showButton = xml.Attribute(xShowButton).AsBool() ?? false;
            entity.focusTarget = focusTargetConverter.ToObject(xml);
            // Button type and text are read only when btn_enable is true. Otherwise they keep
            // whatever values a new SpeechEntity has.
            if(entity.showButton)
            {
                entity.buttonType = (DialogButtonType)(xml.Attribute(xButtonType).AsInt() ?? 0);
                entity.buttonKey = (string)xml.Attribute(xButtonText) ?? string.Empty;
            }

            return entity;
        }
}
}
