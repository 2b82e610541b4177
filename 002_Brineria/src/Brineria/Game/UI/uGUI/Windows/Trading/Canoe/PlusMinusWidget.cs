/*
 * Named links for a stepper widget: a value text plus plus and minus buttons, used for amount and
 * price.
 */
namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe
{ 
  using Brineria.Game.UI.Symbols;
  using Brineria.UI;

  public class PlusMinusWidget : UILinksStore
  {
    public IUIText ValueText { get { return RequireCacheByObject<IUIText>("value-text", UIFactory.GetTextFunc); } }

    public AnimatedButton PlusButton { get { return RequireLinks<AnimatedButton>("plus-button"); } }
    public AnimatedButton MinusButton { get { return RequireLinks<AnimatedButton>("minus-button"); } }
  }
}
