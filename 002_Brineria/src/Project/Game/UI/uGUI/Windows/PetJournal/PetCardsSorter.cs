/*
 * Orders pet journal cards by a float weight, smallest first, with bands for challenges, offers,
 * owned pets, finished collections, pets waiting to be placed and the rest.
 */
using System;
using System.Collections.Generic;
using Brineria.Game;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using BRARIMEX.Collections;

namespace Project.Game.UI.uGUI.Windows.PetJournal {
  public class PetCardsSorter: IComparer<AvailablePet> {
    private static IComparer<AvailablePet> _instance;

    public static IComparer<AvailablePet> Mono {
      get { return _instance ?? (_instance = new PetCardsSorter()); }
    }

    #region IComparer<AvailablePet> Members

    public virtual int Compare(AvailablePet x, AvailablePet y) {
      var xWeight = GetWeight(x);
      var yWeight = GetWeight(y);
      return xWeight.CompareTo(yWeight);
    }

    #endregion

    /// <summary>
    /// The bands are: a challenge without an owned pet gets 0; an offer gets 0.9 or 1.95 minus
    /// progress; an owned pet gets 5 minus level/1000, so level 200 gives 4.8; a finished
    /// collection gets 3; a pet that needs placing gets 3.1; anything else gets 6 minus progress.
    /// </summary>
    protected virtual float GetWeight(AvailablePet pet) {
      PetJournalStates state = pet.ResolveState();
      var playerPet = pet.GetPlayerPet();

      if (playerPet == null && pet.challange != null) {
        return 0f;
      }

      var compactProgress = NormalizedProgress(pet);

      if (pet.offer != null) {
        return compactProgress <= -100f ? 0.9f : 1.95f - compactProgress;
      }

      if (playerPet != null) {
        // из-за дефолтных сортировок не полностью все будет упорядочено,
        // но в целом можно положиться на неё
        return 5f - playerPet.Proficiency.Level / 1000f;
      }

      if (compactProgress >= 1) {
        return 3f;
      }

      if (state == PetJournalStates.NeedToPlace) {
        return 3.1f;
      }

      // With no collection, progress is -100, so the weight becomes 106 and such pets sort last.
      return 6f - compactProgress; // the more is left to collect -> the lower
    }

    protected float NormalizedProgress(AvailablePet pet) {
      if (pet.collection == null) {
        return -100f;
      }

      var prices = DynamicArray<GameEntityCount>.Lazy.Get();
      pet.collection.GetPrice(prices);
      GameEntityCount cost = prices[0];
      DynamicArray<GameEntityCount>.Lazy.Return(ref prices);
      // Progress is the owned count over the first price's count, capped at 1: 3 of 4 gives 0.75,
      // and 6 of 4 gives 1.
      return System.Math.Min(1f, (float)cost.entity.HaveCount() / cost.count);
    }
  }
}
