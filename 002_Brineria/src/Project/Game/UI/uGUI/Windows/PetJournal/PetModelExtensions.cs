/*
 * Helpers for pet journal state: classifying an available pet, checking whether an owned pet has
 * reached its next buff level, and reading a collection's first price as its carving cost.
 */
using Brineria;
using Brineria.Game;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using BRARIMEX.Collections;

namespace Project.Game.UI.uGUI.Windows.PetJournal {
  public static class PetModelExtensions {
    /// <summary>
    /// Checks run in a fixed order and the first match wins, so a positive staff pet count gives
    /// NeedToPlace even if the pet also has an offer or a challenge.
    /// </summary>
    public static PetJournalStates ResolveState(this AvailablePet value) {
      var player = GameService.ActivePlayer;
      var petNum = player.Staff.GetPetCount(value.pet, false, true);

      if (petNum > 0) {
        return PetJournalStates.NeedToPlace;
      }

      if (value.collection != null && value.collection.HasAllCarvings() && player.Staff.CanAddPet(value.pet)) {
        return PetJournalStates.Find;
      }

      if (value.offer != null) {
        return PetJournalStates.Offer;
      }

      if (value.challange != null) {
        return PetJournalStates.Challenge;
      }

      if (value.GetPlayerPet() != null) {
        return PetJournalStates.Available;
      }

      if (value.collection != null) {
        return PetJournalStates.Find;
      }

      return PetJournalStates.None;
    }

    public static bool HasNextLevelBuffStar(this PlayerPet value) {
      if (value == null) {
        return false;
      }

      var nextBuffLevelIndex = value.GetBuffLevel();

      if (nextBuffLevelIndex < 0) {
        return false;
      }

      var petLevel = value.Proficiency.Level;
      DynamicArray<BuffLevelEntity> buffLevels = value.PetEntity.buffs;
      var buffsCount = buffLevels.Count;
      // True when the index falls inside the buff list and that entry's level is at most the pet's
      // level; for example, index 1 with levels 1, 5 and 10 and pet level 6 gives true.
      return buffsCount > nextBuffLevelIndex && buffLevels[nextBuffLevelIndex].level <= petLevel;
    }

    public static bool HasAllCarvings(this ItemCollectionEntity collection) {
      var cost = collection.RequiredCarving();
      // Clamping have to the cost leaves the result equal to have >= count.
      var have = System.Math.Min(cost.entity.HaveCount(), cost.count);
      return cost.count <= have;
    }

    public static GameEntityCount RequiredCarving(this ItemCollectionEntity collection) {
      var prices = DynamicArray<GameEntityCount>.Lazy.Get();
      collection.GetPrice(prices);
      GameEntityCount cost = prices.Get(0);
      DynamicArray<GameEntityCount>.Lazy.Return(ref prices);
      return cost;
    }
  }
}
