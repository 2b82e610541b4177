/*
 * Shows one required item with its owned count, on a gold or normal background depending on
 * whether the player owns enough. SetData passes the data to the nested count view, then compares
 * the required count with the owned count: needing 3 and owning 3 picks gold, while owning 2 picks
 * normal. ReleaseResources also releases the nested view.
 */
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows.Collections.Elements
{
  public class CollectionRequirementItem : ItemRenderer<GameEntityCount>
  {
    public readonly CollectionRequirementItem.Links @_ = new CollectionRequirementItem.Links();

    protected override void OnInitialize()
    {
      base.OnInitialize();
      UILinks.InitLinks(@_, this.gameObject);
      @_.EnabledState.showHaveCount = true;
    }

    public override void SetData(GameEntityCount data)
    {
      base.SetData(data);
      @_.EnabledState.SetData(data);
      bool hasEnough = data.count <= data.entity.HaveCount();
      BRARIMEX.Utility.UnityTools.Activate(@_.Backs.GoldBack, hasEnough);
      BRARIMEX.Utility.UnityTools.Activate(@_.Backs.NormalBack, !hasEnough);
    }

    public override void ReleaseResources()
    {
      base.ReleaseResources();
      @_.EnabledState.ReleaseResources();
    }

    public class Links : UILinksStore
    {
      public GameEntityCountItemView EnabledState => this.RequireView<GameEntityCountItemView>("enabled-state", null);

      public CollectionItem.CollectionMainRewardLinls Backs => this.RequireLinks<CollectionItem.CollectionMainRewardLinls>("enabled-state", null);

      public View DisabledState => this.RequireView<View>("disabled-state", null);
    }
  }
}
