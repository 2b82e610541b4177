/*
 * Shows the pet bonus widget for a fixed BuffAffect instead of buff events. It sets isStandAlone
 * before base initialization, so there is no event subscription and no auto-hide. UpdateState
 * picks a pet with the matching affect, preferring one that has an active runtime buff. It shows
 * the widget only when the pets-button level lock is met, and uses the locked look when there is
 * no runtime buff.
 */
using Brineria;
using Brineria.Game;
using Brineria.Game.UI.uGUI;
using Brineria.ResourceSystem;
using BRARIMEX.Utility;
using UnityEngine;

namespace Project.Game.UI.uGUI.Windows.HUD
{
	public class StandalonePetBonusWidget : PetBonusWidget
	{
		protected BuffAffect affect;


		protected GameObject Strobo
		{
			get { return @_["strobo"]; }
		}

		protected GameObject Lock
		{
			get { return @_["lock"]; }
		}


		protected override void OnInitialize()
		{
			// Must be set before base.OnInitialize, which reads it to decide whether to subscribe.
			isStandAlone = true;
			base.OnInitialize();
		}

		public void SetAffect(BuffAffect petAffect)
		{
			affect = petAffect;
			UpdateState();
		}

		public void UpdateState()
		{
			var pets = GameData.Pets;
			PetEntity petEntity = null;
			RuntimeBuff runtimeBuff = null;
			// If no matching pet has a runtime buff, the last matching pet is used and shown as
			// locked.
			foreach (var pet in pets)
			{
				if (pet.Buff.affect != affect) continue;
				petEntity = pet;
				runtimeBuff = BuffsService.Mono.GetBuffByOwner(petEntity);
				if (runtimeBuff != null) break;
			}
			// With no pet matching the affect, visibility and contents stay as they were.
			if (petEntity == null) return;

			IGameConditionEntity gameCondition = GameData.DynamicConfig.locks.petsButtonLevelLock;
			Player player = GameService.ActivePlayer;
			// The widget is hidden when there is no active player.
			bool isVisible = player != null && gameCondition.Satisfy(player);
			SetVisible(isVisible);

			UpdateData(petEntity, petEntity.Buff, runtimeBuff);
			SetLockState(runtimeBuff == null);
		}

		private void SetLockState(bool isLocked)
		{
			UnityTools.TryEnable(@_.IconEffect, isLocked);
			UnityTools.Activate(Lock, isLocked);
			UnityTools.Activate(Strobo, !isLocked);
		}
	}
}
