/*
 * Popup content for a world-map part: SetData stores the part and renders either the own-island
 * text or a lock message, showing only the matching button. The buttons are wired once at
 * initialisation and emit close or visit events through the view's dispatcher.
 */
using System;
using Brineria.Game.UI.Symbols;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Windows.WorldMap.Elements {
  public class CommingSoonState: View<CommingSoonState.Links>, IDisposable, IStaticRenderer, ISimpleState<MapPartData> {
    protected MapPartData mapData;

    protected override void OnInitialize() {
      base.OnInitialize();
      @_.OkButton.SubscribeClick(() => { WorldMapPopupEvents.CLOSE.Emit(Dispatcher); });
      // The handler reads mapData only when clicked, so it sends whichever part SetData stored
      // last.
      @_.VisitButton.SubscribeClick(() => { WorldMapPopupEvents.VISIT.Emit(mapData, Dispatcher); });
    }

    public void RenderStatic() {
      @_.VisitButton.Label.SetText(TextService.WorldMapPopup.VisitButton);
      @_.OkButton.Label.SetText(TextService.DialogWindow.OK);
    }

    public void SetData(MapPartData mapPartData) {
      mapData = mapPartData;
      if (mapData.isOwnIsland) {
        RenderOwnIslandState();
      }
      else {
        RenderLockedState();
      }

      // Exactly one of the two buttons is active: Visit for the player's own island, OK otherwise.
      @_.VisitButton.GameObject.Activate(mapData.isOwnIsland);
      @_.OkButton.GameObject.Activate(!mapData.isOwnIsland);
    }

    private void RenderOwnIslandState() {
      @_.TitleText.SetText(mapData.city.Localize());
      @_.LockText.SetText(TextService.WorldMapPopup.OunIslandDescription);
    }

    private void RenderLockedState() {
      @_.TitleText.SetText(TextService.WorldMapPopup.LockedTitle);

      var playerLevel = GameData.DynamicConfig.locks.levelCup;

      var targetLevel = mapData.lockLevel;
      // A lock level above locks.levelCup shows the coming-soon text; otherwise the level
      // requirement is shown. With levelCup 20, lock level 25 gives coming soon and lock level 15
      // gives the level-15 description.
      var isAutoUnlocked = targetLevel > playerLevel;
      var description = isAutoUnlocked
        ? TextService.WorldMapPopup.ComingSoon
        : TextService.WorldMapPopup.LockLevelDescription(targetLevel);

      @_.LockText.SetText(description);
    }

    public class Links: UILinksStore {
      public IUIText TitleText {
        get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); }
      }

      public IUIText LockText {
        get { return RequireCacheByObject<IUIText>("lock-text", UIFactory.GetTextFunc); }
      }

      public Symbols.AnimatedButton OkButton {
        get { return RequireLinks<Symbols.AnimatedButton>("ok-button"); }
      }

      public Symbols.AnimatedButton VisitButton {
        get { return RequireLinks<Symbols.AnimatedButton>("visit-button"); }
      }
    }
  }
}
