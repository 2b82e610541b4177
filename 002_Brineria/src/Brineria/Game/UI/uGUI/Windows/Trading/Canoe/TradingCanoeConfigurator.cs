/*
 * Editing panel for one slot of the trading canoe. It shows the slot's item name and icon, its
 * amount and price, and confirm and cancel buttons; amount and price each change in steps of one
 * through a PlusMinusWidget. Every change goes through the shared TraidngCanoeViewModel, and each
 * step command is paired with a check that the model or the sale accepts the new value. UpdateView
 * shows the panel only in edit mode and binds it to the model's current slot. The button handlers
 * read slotModel, so they depend on SetRelatedSlot having run.
 */
namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe
{ 
  using ResourceSystem;
  using Brineria.Game.UI.Symbols;
  using Brineria.UI;
  using BRARIMEX.ServiceLocation;
  using UnityEngine.UI;
  using Brineria.ResourceSystem;

  public class TradingCanoeConfigurator : UILinksStore
  {
    protected TraidngCanoeViewModel model;
    protected SlotModel slotModel;

    public IUIText TitleText { get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); } }

    public PlusMinusWidget Amount { get { return RequireLinks<PlusMinusWidget>("amount"); } }
    public PlusMinusWidget Price{ get { return RequireLinks<PlusMinusWidget>("price"); } }

    public AnimatedButton ConfirmButton{ get { return RequireLinks<AnimatedButton>("confirm-button"); } }
    public AnimatedButton CancelButton{ get { return RequireLinks<AnimatedButton>("cancel-button"); } }

    public Image Icon{ get { return GetComponentByObject<Image>("icon"); } }

    public override void Initialize()
    {
      base.Initialize();
      model = Services.Locator.Get<TraidngCanoeViewModel>();

      // The second delegate reports whether a change of +1 is allowed, using CanApplyCount on the
      // same slot.
      Amount.PlusButton.SubscribeClick(Command.Create(()=>
      {
        model.AddCount(slotModel, 1);
      }, ()=>
      {
        return model.CanApplyCount(slotModel, 1);
      }));

      Amount.MinusButton.SubscribeClick(Command.Create(()=>
      {
        model.AddCount(slotModel, -1);
      }, ()=>
      {
        return model.CanApplyCount(slotModel, -1);
      }));

      Price.PlusButton.SubscribeClick(Command.Create(()=>
      {
        model.AddPrice(slotModel, 1);
      }, ()=>
      {
        // The price check asks the sale directly; at a price of 10 this asks CanUsePrice(11).
        var sale = slotModel.sale;
        return sale.CanUsePrice(sale.price + 1);
      }));

      Price.MinusButton.SubscribeClick(Command.Create(()=>
      {
        model.AddPrice(slotModel, -1);
      }, ()=>
      {
        var sale = slotModel.sale;
        return sale.CanUsePrice(sale.price - 1);
      }));

      CancelButton.SubscribeClick(()=>
      {
        // Cancelling a new item rejects the current slot; for an item already placed it only
        // leaves editing.
        if(model.IsNewItem) model.Reject(model.CurrentSlot);
        else model.CancelEditing();
      });

      ConfirmButton.SubscribeClick(()=>
      {
        // Amount and price were already sent to the model on each click, so confirming only ends
        // editing.
        model.CancelEditing();
      });
    }

    public void UpdateView()
    {
      SetVisible(model.IsEditMode);

      if(model.IsEditMode) 
      {
        var slot = model.CurrentSlot;
        SetRelatedSlot(slot);
      }
    }

    public void SetRelatedSlot(SlotModel currentSlot)
    {
      slotModel = currentSlot;

      // The confirm label reads as adding to the canoe for a new item and as a plain confirm
      // otherwise.
      var confirmText = (model.IsNewItem) ? TextService.TradingCanoeUI.AddToCanoeButton: TextService.TradingCanoeUI.ConfirmButton;
      ConfirmButton.Label.SetText(confirmText);
      var entity = currentSlot.sale.item;
     
      var localizedName = entity.Localize();
      TitleText.SetText(TextService.TradingCanoeUI.ConfiguratorTitle(localizedName));
      GameResources.NextOverrideSprite(Icon, entity.AsObject() as IHaveIcon);

      UpdateValues();
    }

    private void UpdateValues()
    {
      // Values are read when the slot is bound and are rewritten only when SetRelatedSlot runs
      // again.
      Amount.ValueText.SetText(TextService.Formatters.Numeric(slotModel.sale.count));
      Price.ValueText.SetText(TextService.Formatters.Numeric(slotModel.sale.price));
    }
  }
}
