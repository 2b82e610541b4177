/*
 * Window model whose Collections value falls back to GameData.Collections.
 */
using BRARIMEX.Collections;
using BRARIMEX.Data.Runtime;
using BRARIMEX.Extensions;

namespace Brineria.Game.UI.Data
{
  public class ProfsWindowData : PlayerDisplayData
  {
    public static readonly string CollectionsProperty = "Collections";

    public RuntimeKeyRepository<int, ItemCollectionEntity> Collections
    {
      // The fallback applies when nothing, or a value of another type, is stored under the key.
      get { return this[CollectionsProperty] as RuntimeKeyRepository<int, ItemCollectionEntity> ?? GameData.Collections; }
      set { this[CollectionsProperty] = value; }
    }
  }
}
