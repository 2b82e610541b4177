/*
 * Converts Buff XML elements into buff entities: named attributes fill typed fields, and the whole
 * element is also parsed into a generic property set that is stored as the entity's data.
 */
using System.Xml.Linq;
using Brineria.ResourceSystem;
using Brineria.Xml;
using BRARIMEX.Collections;

namespace Brineria.Game.Xml {
  public class BuffEntityXml: XConverter<BuffEntity> {
    protected static BuffEntityXml mono;

    public BuffEntityXml(): this("Buff") {
    }

    public XName xId = "id";
    public XName xName = "name";
    public XName xType = "type";
    public XName xTags = "tags";
    public XName xUITrigger = "ui_trigger";

    public XName xHintValue = "hint_value";
    public XName xHintIcon = "hint_icon";
    public XName xNextLevelValue = "next_level_value";
    public XName xAffect = "buff_affect";

    public BuffEntityXml(XName name): base(name) {
    }

    public static BuffEntityXml Default {
      // Lazily created shared converter for the default Buff element name.
      get { return mono ?? (mono = new BuffEntityXml()); }
    }

    public override BuffEntity ToObject(XElement xml) {
      // Missing attributes fall back to 0 or an empty string. Integer codes are cast straight to
      // the enums, so an unknown number still yields an enum value. Tags are split on spaces.
      var entity = new BuffEntity
      {
        ID = xml.Attribute(xId).AsInt() ?? 0,
        Name = (string)xml.Attribute(xName) ?? string.Empty,
        tags = ObjectWithTags.Parse((string)xml.Attribute(xTags), ' '),
        Type = (BuffType)(xml.Attribute(xType).AsInt() ?? 0),
        uiTrigger = (BuffState)(xml.Attribute(xUITrigger).AsInt() ?? 0),
        hintValue = (string)xml.Attribute(xHintValue) ?? string.Empty,
        hintIcon = AssetUri.Parse((string)xml.Attribute(xHintIcon) ?? string.Empty),
        nextLevelValue = (string)xml.Attribute(xNextLevelValue) ?? string.Empty,
        affect = (BuffAffect)(xml.Attribute(xAffect).AsInt() ?? 0)
      };

      // The property parse reuses this converter's element name.
      var source = new NotFlatPackObjectXml(XName);
      var properties = source.ToObject(xml);
      entity.data = properties;
      return entity;
    }

    public override XElement ToXml(BuffEntity value) {
      return null;
    }
  }
}
