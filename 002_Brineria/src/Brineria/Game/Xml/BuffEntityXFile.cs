/*
 * Loads buff entities from the document root into a reused array; Save returns false.
 */
using Brineria.Xml;
using BRARIMEX.Collections;

namespace Brineria.Game.Xml {
  public class BuffEntityXFile: XFile {
    public DynamicArray<BuffEntity> buffEntities;

    public override bool Load() {
      // Clearing the existing array means repeated loads replace earlier results instead of adding
      // to them.
      if (buffEntities == null) {
        buffEntities = new DynamicArray<BuffEntity>();
      } else {
        buffEntities.Clear();
      }

      var converter = BuffEntityXml.Default;
      converter.ToObjects(document.Root, buffEntities);
      return true;
    }

    public override bool Save() {
      return false;
    }
  }
}
