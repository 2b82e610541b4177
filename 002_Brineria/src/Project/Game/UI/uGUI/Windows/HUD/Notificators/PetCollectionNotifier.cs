/*
 * Drives a HUD notifier for pet collections. It listens on the game dispatcher for partial and
 * ready collection events. For a pet collection it stores the pet and the collection, refreshes
 * the icon, title and carvings progress, and emits REQUIRE to ask for display. Clicking it opens
 * the collection window by ID, and completing it clears the stored collection.
 */
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.Game.UI.Symbols;
using Project.Game.UI.uGUI.Windows.PetJournal;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using BRARIMEX.Utility;
using System;
using Brineria.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Game.UI.uGUI.Windows.HUD.Notificators
{
	public class PetCollectionNotifier : BaseNotifier
	{
		protected PetEntity pet;
		protected ItemCollectionEntity collection;

		protected CarvingsProgressBar CarvingsProgress
		{
			// Looks up the progress bar under the "progress" link on every read.
			get { return @_.RequireLinks<CarvingsProgressBar>("progress", null); }
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			
			Context.Game.Tie<ItemCollectionEntity>(CollectionEvent.PARTIAL, ResolveState);
			Context.Game.Tie<ItemCollectionEntity>(CollectionEvent.READY, ResolveState);
		}


		private void ResolveState(ItemCollectionEntity collectionEntity)
		{
			// Skips collections that are not pets, and pet collections whose pet cannot be
			// resolved.
			if (!collectionEntity.IsPet) return;

			GameEntity petGameEntity;
			if (!collectionEntity.GetPet(out petGameEntity)) return;

			pet = petGameEntity.AsPet();
			collection = collectionEntity;

			UpdateData();

			// Sends the request only after the data is filled in, so the notifier is complete when
			// it appears.
			NotifierEvents.REQUIRE.Emit<INotifier>(this, Dispatcher, null);
		}

		private void UpdateData()
		{
			@_.ObjectiveText.SetText(GameLang.HINT_STRING_TASK102);
			GameResources.NextOverrideSprite(@_.Icon, pet);
			@_.TitleText.SetText(pet.Localize());

			CarvingsProgress.UpateData(collection);
			// Once there are enough carvings, the progress bar is hidden and the Ready object is
			// shown instead.
			CarvingsProgress.SetVisible(!CarvingsProgress.enoughCarvings);

			UnityTools.Activate(@_.Ready, CarvingsProgress.enoughCarvings);
		}

		protected override void CompleteHandler()
		{
			base.CompleteHandler();
			// The collection is set again by the next ResolveState; pet is kept.
			collection = null;
		}

		protected override void OpenRelatedWindow()
		{
			Context.Game.Emit(new ShowCollectionEvent()
			{
				collectionId = collection.ID
			});
		}


		public override void RenderStatic()
		{
			base.RenderStatic();
			@_.Progress.Label.SetText(TextService.AchievementsUI.ProgressLabel);
		}
	}
}
