/*
 * Reads one buff level from an element: pet_level becomes the level, probability and value form
 * the buff config, and tags are split on spaces; absent numbers default to 0.
 */
using System.Xml.Linq;
using Brineria.ResourceSystem;
using Brineria.Xml;
using BRARIMEX.Collections;

namespace Brineria.Game.Xml {
  public class BuffLevelEntityXml : XConverter<BuffLevelEntity> {
    public BuffLevelEntityXml(XName name) : base(name) {
    }

    public override BuffLevelEntity ToObject(XElement xml) {

      var entity = new BuffLevelEntity
      {
        level = xml.Attribute("pet_level").AsInt() ?? 0,
        buffConfig = new BuffConfig
        {
          probability = xml.Attribute("probability").AsFloat() ?? 0f,
          value = xml.Attribute("value").AsFloat() ?? 0f,
        },
        Tags = ObjectWithTags.Parse((string) xml.Attribute("tags"), ' ')
      };

      return entity;
    }
  }
}
