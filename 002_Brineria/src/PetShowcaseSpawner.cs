/*
 * Replaces the displayed pet on each next_pet call. The previous model is destroyed and a random
 * showcase-tagged pet is picked from the active player's staff. Its view is then parented to the
 * attach point and scaled.
 */
using Brineria.Game;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using MonobehaviorExtensions;
using BRARIMEX.Extensions;
using UnityEngine;

public class PetShowcaseSpawner : MonoBehaviour {

	private CreatureEntity creatureEntity;
	private NpcViewSettings npcViewSettings;

	public float scaleMultiplier;
	public Transform attachTransform;

	public void next_pet()
	{
		if (npcViewSettings != null && npcViewSettings.Model != null)
		{
			npcViewSettings.Model.Destroy(true);
			npcViewSettings = null;
			creatureEntity = null;
		}

		var pets = Brineria.GameService.ActivePlayer.Staff.Pets;
		if (pets.IsNullOrEmpty())
		{
			//player has no pets in staff
			return;
		}

		// CanShowcase filters the candidates; pets without a known outfit or without the
		// SHOWCASE_PET tag are skipped.
		var pet = pets.GetRandom(CanShowcase);
		if (pet == null)
		{
			//no random pet is avaialble
			return;
		}

		creatureEntity = pet.CreatureEntity;
		npcViewSettings = NpcViewManager.Mono.CreateView(creatureEntity, true);

		if (npcViewSettings != null && npcViewSettings.ModelLoaded)
		{
			// Falls back to this object's transform when no attach point is set.
			var attachTo = attachTransform == null ? transform : attachTransform;

			npcViewSettings.Model.ChildTo(attachTo, localPosition: Vector3.zero, localEulerAngles: Vector3.zero);
			// Multiplies the model's existing scale, so a multiplier of 2 doubles it.
			npcViewSettings.Model.transform.localScale *= scaleMultiplier;
		}
	}

	private bool CanShowcase(PlayerPet playerPet)
	{
		var outfitId = playerPet.CreatureEntity.outfitEntityID;
		var outfit = Brineria.Game.GameData.OutfitEntities.GetByID(outfitId);
		if (outfit == null)
		{
			return false;
		}

		return Brineria.TagUtility.HasTag(outfit, Brineria.Game.GameTags.SHOWCASE_PET);
	}
}
