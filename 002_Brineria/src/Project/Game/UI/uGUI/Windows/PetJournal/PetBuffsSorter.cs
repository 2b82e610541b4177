using System.Collections.Generic;
using Brineria.Game;

namespace Project.Game.UI.uGUI.Windows.PetJournal {
  /// <summary>
  /// Puts owned pets first (weight 0 to 1), then unowned pets ordered by progress, with sortId
  /// breaking ties.
  /// </summary>
  public class PetBuffsSorter: PetCardsSorter {
    /// <summary>
    /// A separate cache is needed so that Mono returns this sorter and not the base one.
    /// </summary>
    private static new IComparer<AvailablePet> _instance;

    public new static IComparer<AvailablePet> Mono {
      get { return _instance ?? (_instance = new PetBuffsSorter()); }
    }

    protected override float GetWeight(AvailablePet pet) {
      var playerPet = pet.GetPlayerPet();
      if (playerPet != null) {
        // из-за дефолтных сортировок не полностью все будет упорядочено,
        // но в целом можно положиться на неё
        return 1f - playerPet.Proficiency.Level / 1000f;
      }

      var compactProgress = NormalizedProgress(pet);
      // нельзя до 0, т.к дефолтный уровень показывается в случае если пета нет
      return 3f - compactProgress + pet.pet.sortId / 1000f;
    }
  }
}
