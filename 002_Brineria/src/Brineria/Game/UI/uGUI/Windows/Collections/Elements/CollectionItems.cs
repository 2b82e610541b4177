/*
 * Item view for the HUD collection list that always shows the owned count and enables the icon's
 * image effect only when the player owns none of the entity.
 */
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Collections.Elements
{
  public class CollectionItems : GameEntityCountItemView
  {
    public uGUIMaterialImageEffect effect;

    protected override void OnInitialize()
    {
      base.OnInitialize();
      showHaveCount = true;
      effect = @_.Icon.gameObject.GetComponent<uGUIMaterialImageEffect>();
    }

    public override void SetData(GameEntityCount data)
    {
      base.SetData(data);
      effect.Enabled = data.entity.HaveCount() == 0;
    }
  }
}
