/*
 * Shows one pet's details in an info window. SetPet stores the pet, works out its journal state,
 * owned pet and building, and then fills the decor, title, progress and feeding widgets before
 * choosing which buttons are visible. Clicks are not handled here; they are sent as events through
 * the Dispatcher and carry the pet stored by the latest SetPet. LateUpdate recomputes the feeding
 * state and swaps between the feed and rush buttons, so the rush timer and the feed price follow
 * the building's contract. StartLevelupAnimation plays a timed sequence that flies a star into the
 * next unlit buff mark and then dispatches onLevelupAnimationComplete.
 */
using System;
using Brineria;
using Brineria.Game;
using Brineria.Game.Jobs;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Elements;
using Project.Game.UI.uGUI.Windows.PetJournal;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Game.UI.uGUI.Windows.PetInfo
{
	public class PetInfoWindowView : View<PetInfoWindowView.Links>, IStaticRenderer
	{
		/// <summary>
		/// Dispatched two seconds after StartLevelupAnimation starts, by which time the 0.5 s and
		/// 1.4 s star delays have both passed.
		/// </summary>
		public readonly Signal onLevelupAnimationComplete = new Signal();
		
		/// <summary>
		/// Set by SetPet. The click lambdas read these fields when a button is clicked, not when
		/// they are subscribed, so they act on the pet shown most recently.
		/// </summary>
		protected PetJournalStates state;
		protected AvailablePet petData;
		protected PlayerPet playerPet;
		/// <summary>
		/// Assigned only when the state is Available. GetFeedingState checks the state before it
		/// reads this.
		/// </summary>
		protected PlayerBuilding building;
		/// <summary>
		/// Feeding state from the previous refresh. LateUpdate compares against it so the feed
		/// price is reloaded only when the state changes to CanFeed.
		/// </summary>
		protected FeedingState feedingState;
		/// <summary>
		/// Set in SetPet. In the Find state these two flags choose between the offer, challenge and
		/// carvings buttons.
		/// </summary>
		protected bool hasOffer;
		protected bool hasChallenge;
		
		public PetInfoWindowView()
		{
		}
		
		protected override void OnInitialize()
		{
			base.OnInitialize();
			
			_.CloseButton.SubscribeClick(NotifyClose);
			_.FoodWidgetButton.SubscribeClick(()=>PetJournalViewEvents.ADD_PET_FEEDING.Emit(Dispatcher));
			_.RightArrow.SubscribeClick(()=>PetInfoEvents.SHOW_NEXT_PET.Emit(petData, Dispatcher));
			_.LeftArrow.SubscribeClick(()=>PetInfoEvents.SHOW_PREV_PET.Emit(petData, Dispatcher));
			_.RushButton.SubscribeClick(()=>PetInfoEvents.RUSH_PET_FEEDING.Emit(Dispatcher));
			_.FeedButton.SubscribeClick(()=>PetInfoEvents.FEED_PET_BY_PET_SNACK.Emit(playerPet, Dispatcher));
			_.GetPetCarvingsButton.SubscribeClick(()=>PetInfoEvents.GET_CARVINGS.Emit(Dispatcher));
			_.ExchangePetButton.SubscribeClick(()=>PetCardsEvents.PET_EXCHANGE.Emit(petData, Dispatcher));
			_.PlaceButton.SubscribeClick(()=>PetCardsEvents.PET_PLACE.Emit(petData, Dispatcher));
			_.BuyOfferButton.SubscribeClick(()=>PetCardsEvents.PET_BUY_OFFER.Emit(petData, Dispatcher));
			_.GoToChallenge.SubscribeClick(()=>PetCardsEvents.PET_CHALLENGE.Emit(petData, Dispatcher));
			_.FoodWidget.valueFormat = ValueFormat.CrossNumber;
		}
		
		public void RenderStatic()
		{
			_.PetDecorWidget.Label.SetText(GameLang.PET_INFO_DECOR_LABEL);
			_.FeedButton.Label.SetText(GameLang.PET_INFO_FEED_BUTTON);
			_.GetPetCarvingsButton.Label.SetText(GameLang.PET_INFO_GET_PET_CARVINGS);
			_.RushButton.Label.SetText(GameLang.PET_INFO_FEEDING_BUTTON_LABEL);
			_.RushButton.RushText.SetText(GameLang.PET_INFO_FEEDING_BUTTON_RUSH);
			_.ExchangePetButton.Label.SetText(GameLang.PET_JOURNAL_EXCHANGE_BUTTON);
			_.PlaceButton.Label.SetText(GameLang.PET_JOURNAL_PLACE_BUTTON);
			_.BuyOfferButton.Label.SetText(GameLang.ACHIEVEMENTS_UI_WIDGET_CLAIM_BUTTON);
			_.GoToChallenge.Label.SetText(GameLang.PET_INFO_FIND_CHALLENGE);
		}
		
		/// <summary>
		/// When pet is given, it forces the Available state and becomes playerPet. Otherwise both
		/// the state and the owned pet come from availablePet.
		/// </summary>
		public void SetPet(AvailablePet availablePet, PlayerPet pet = null)
		{
			petData = availablePet;

			// The two lookups differ only in which flag is set. A non-null result enables the
			// matching button in the Find state.
			hasOffer = PetsService.Mono.GetAvailablePetData(petData.pet, false, false, true) != null;
			hasChallenge = PetsService.Mono.GetAvailablePetData(petData.pet, false, true, false) != null;
			
			_.PetNatureBacks.SetNature(petData.pet.nature);
				
			state = pet != null ? PetJournalStates.Available : petData.ResolveState();
			playerPet = pet ?? petData.GetPlayerPet();
			
			// The building is needed only for feeding. For every other state, GetFeedingState
			// returns None without reading it.
			if(state == PetJournalStates.Available)
			{
				building = playerPet.GetBuilding(GameService.ActivePlayer);
			}
			
			// UpdateCommonData later resets this to None before it calls LateUpdate, so the feed
			// price is still loaded.
			feedingState = GetFeedingState();
			UpdateDecorData();
			UpdateCommonData();
			// Runs last because the carvings buttons read enoughCarvings from CarvingsProgress,
			// which UpdateCommonData fills in the Find state.
			UpdateElementVisibility();
		}
		
		/// <summary>
		/// In Find, the offer and challenge buttons come first, and enoughCarvings decides between
		/// the get-carvings and exchange buttons only when neither exists. Example: Find with no
		/// offer, no challenge and enough carvings shows only the exchange button.
		/// </summary>
		private void UpdateElementVisibility()
		{
			_.PlaceButton.SetVisible(state == PetJournalStates.NeedToPlace);
			_.BuffMasteringDataGroup.SetVisible(state == PetJournalStates.Available);
			_.LevelValues.Activate(state == PetJournalStates.Available);
			_.PetProgress.SetVisible(state == PetJournalStates.Available);
			_.CarvingsProgress.SetVisible(state == PetJournalStates.Find);
			_.BuyOfferButton.SetVisible(state == PetJournalStates.Find && hasOffer);
			_.GoToChallenge.SetVisible(state == PetJournalStates.Find && hasChallenge);
			_.GetPetCarvingsButton.SetVisible(state == PetJournalStates.Find && !hasOffer 
				&& !hasChallenge && !_.CarvingsProgress.enoughCarvings);
			_.ExchangePetButton.SetVisible(state == PetJournalStates.Find && !hasOffer 
				&& !hasChallenge && _.CarvingsProgress.enoughCarvings);
			
			_.FeedButton.SetVisible(feedingState == FeedingState.CanFeed);
			_.RushButton.SetVisible(feedingState == FeedingState.Speedup);
			
			_.PetProgress.Star.SetVisible(playerPet.HasNextLevelBuffStar());
		}
		
		
		/// <summary>
		/// Returns None unless the pet is Available and has a building. It then returns Speedup
		/// while the building holds a contract and CanFeed when it holds none.
		/// </summary>
		private FeedingState GetFeedingState()
		{
			if(state != PetJournalStates.Available || building == null)
			{
				return FeedingState.None;
			}
			
			return building.HasContract() ? FeedingState.Speedup : FeedingState.CanFeed;
		}
		
		/// <summary>
		/// Recomputes the feeding state each time it runs. During a contract it keeps the rush
		/// timer and price current, and it loads the feed price once when the state turns to
		/// CanFeed.
		/// </summary>
		protected void LateUpdate()
		{
			var fs = GetFeedingState();
			
			if(fs == FeedingState.Speedup)
			{
				_.RushButton.UpdateData(building.Contract);		
			}
			
			// Loads the price only on a change into CanFeed, so the job scan is not repeated while
			// the state stays the same.
			if(fs == FeedingState.CanFeed && fs != feedingState)
			{
				SetFeedBuffonData();
			}		
			
			
			_.RushButton.SetVisible(fs == FeedingState.Speedup);
			_.FeedButton.SetVisible(fs == FeedingState.CanFeed);
			
			feedingState = fs;
		}
		
		/// <summary>
		/// Uses the price of the first contract job flagged IsHCPetFeeding. If no job matches, the
		/// feed button keeps its previous item data.
		/// </summary>
		private void SetFeedBuffonData()
		{
			// Borrowed through Lazy.Get and handed back with Lazy.Return after the scan ends.
			var jobEntities = DynamicArray<JobEntity>.Lazy.Get();
			
			building.Building.GetContractJobs(jobEntities);
			
			foreach(var jobEntity in jobEntities)
			{
				if(jobEntity.IsHCPetFeeding)
				{
					var price = jobEntity.GetMainPrice();
					_.FeedButton.Item.SetData(price);
					break;
				}
			}
			
			DynamicArray<JobEntity>.Lazy.Return(ref jobEntities);
		}
		
		
		private void UpdateCommonData()
		{
			var petEntity = petData.pet;
			
			_.TitleText.SetText(petEntity.Localize());
			_.DescriptonText.SetText(petEntity.Buff.Localize());			
			GameResources.NextOverrideSprite(_.Icon, petEntity);
			// Resets the progress star mark to unset for every pet shown.
			_.PetProgress.Star.SetData(false);
			
			// Only Find and Available fill extra widgets. Other states show just the title,
			// description and icon.
			switch(state)
			{
				case PetJournalStates.Find:
					_.CarvingsProgress.UpateData(petData.collection);
					break;
				case PetJournalStates.Available:
					_.PetProgress.UpdateData(playerPet.Proficiency);
					int buffLevel = playerPet.GetBuffLevel();
					_.BuffMasteringDataGroup.SetData(buffLevel, petEntity.buffs.Count);
					UpdateLevelValues();
					break;
			}
			
			
			// Makes the next comparison in LateUpdate see a change, so a pet in CanFeed gets its
			// feed price loaded at once.
			feedingState = FeedingState.None;
			LateUpdate();
		}
		
		/// <summary>
		/// Timeline: the particle restarts at 0, the star flies at 0.5 s, the mark lights at 0.5 +
		/// 1.4 = 1.9 s and the completion signal fires at 2 s.
		/// </summary>
		public void StartLevelupAnimation()
		{
			// Calling Stop before Play restarts the glow even if it is still playing.
			_.LevelupParticle.Stop();
			_.LevelupParticle.Play();
				
			Promises.PromiseHelpers.Delay(0.5f)
				.Done(MakeDropStarAnimation);
			
			Promises.PromiseHelpers.Delay(2f)
				.Done(()=>onLevelupAnimationComplete.Dispatch());
		}
		
		/// <summary>
		/// Does nothing when the pet has no buff star for the next level. Otherwise it flies one
		/// PetBuffLevel from the progress star to the first unlit mark.
		/// </summary>
		private void MakeDropStarAnimation()
		{
			if(!playerPet.HasNextLevelBuffStar())
			{
				return;
			}
						
			var flyResources = WindowService.FlyResources;
			
			var sourcePoint = _.PetProgress.Star._.Achieved.RectTransform.CenterPoint();
			
			foreach(var start in _.BuffMasteringDataGroup.itemViews)
			{
				if(start.Data == false)
				{
					flyResources.Burst(
						new GameEntityCount(GameEntity.PetBuffLevel, 1), 
						sourcePoint,
						new FlyDestenationPoint(start.RectTransform),
						0, 
						1.4f
					);
					// Waits as long as the 1.4 passed to Burst before lighting the mark.
					Promises.PromiseHelpers.Delay(1.4f)
					        .Done(SetLightToNewStar);	
					break;
				}
			}
		}
		
		/// <summary>
		/// Lights the first unlit mark, which is the one MakeDropStarAnimation targeted if no marks
		/// changed in between.
		/// </summary>
		private void SetLightToNewStar()
		{
			foreach(var start in _.BuffMasteringDataGroup.itemViews)
			{
				if(start.Data == false)
				{
					start.SetData(true);
					break;
				}
			}
		}
		
		/// <summary>
		/// Shows the current and next level values, or only the current one at the top level.
		/// Example: at level 2 with 3 buffs, level 3 is not below Count, so the last-level format
		/// is used.
		/// </summary>
		private void UpdateLevelValues()
		{
			int level = playerPet.GetBuffLevel();
			
			string currentValue;			
			LocalizeBuffLevelValue(level, out currentValue);

			string nextValue;
			
			string levelText = LocalizeBuffLevelValue(level + 1, out nextValue)
				? string.Format(GameLang.PET_INFO_LEVEL_VALUES, currentValue, nextValue)
				: string.Format(GameLang.PET_INFO_LAST_LEVEL_VALUES, currentValue);
			
			
			_.LevelValues.SetText(levelText);
		}
		
		/// <summary>
		/// Returns false with an empty value when the buffs are missing, the level is out of range
		/// or its entry is null. Otherwise it formats the buff's nextLevelValue text with the view
		/// value of that level's config.
		/// </summary>
		private bool LocalizeBuffLevelValue(int level, out string value)
		{
			var buffes = playerPet.PetEntity.buffs;
			
			if(buffes == null || buffes.size <= 0)
			{
				value = string.Empty;
				return false;
			}
				
						
			if(level < buffes.Count)
			{
				var petBuffLevel = buffes.Get(level);

				if(petBuffLevel == null)
				{
					value = string.Empty;
					return false;
				}
				
				var buffConfig = buffes[level].buffConfig;
				
				var valueFormat = playerPet.PetEntity.Buff.GetViewValue(buffConfig);
				value = TextService.GetText(playerPet.PetEntity.Buff.nextLevelValue);
				value = string.Format(value, valueFormat);				
				return true;
			}
			
			value = string.Empty;
			return false;
		}
		
		/// <summary>
		/// Hides the decor widget unless at least one of the pet's decor ids is a known building,
		/// so an empty list hides it.
		/// </summary>
		private void UpdateDecorData()
		{			
			var ids = petData.pet.Decors;
			
			bool containsDecor = false;
			
			foreach(var id in ids)
			{
				containsDecor = GameData.Buildings.Exists(id);
				if(containsDecor)
				{
					break;
				}
			}
			
			_.PetDecorWidget.SetVisible(containsDecor);
			
			if(!containsDecor)
			{
				return;
			}		
			
			bool hasDecor = true;
			
			int decorEntityId = -1;
			var player = GameService.ActivePlayer;
			
			// Walks the ids until it reaches the first one the active player's city lacks.
			// decorEntityId ends on that id, or on the last id when every decor is built.
			foreach(var id in ids)
			{
				decorEntityId = id;
				
				PlayerBuilding building = player.City.Entity.GetBuildingByEntityID(id);
				
				hasDecor = building != null;
				
				if(!hasDecor)
				{
					break;
				}
			}
			
			var decorEntity = GameData.Buildings.GetByID(decorEntityId);
			GameResources.NextOverrideSprite(_.PetDecorWidget.Icon, decorEntity);
			_.PetDecorWidget.Value.SetText(decorEntity.Localize());
			// The image effect is on when a decor is missing and off when every listed decor is
			// built.
			_.PetDecorEffect.TryEnable(!hasDecor);
		}
		
		public void UpdatePetFeeding(GameEntityCount entityCount) 
		{
			_.FoodWidget.SetData(entityCount);
		}
		
		/// <summary>
		/// Clears the sprites set through NextOverrideSprite and releases the food widget.
		/// </summary>
		public override void ReleaseResources()
		{
			base.ReleaseResources();
			
			_.Icon.ClearSprite();
			_.PetDecorWidget.Icon.ClearSprite();
			_.FoodWidget.ReleaseResources();
		}
		
		
		
		/// <summary>
		/// Maps string keys to the window's child elements, so each key must match the layout.
		/// </summary>
		public class Links : UILinksStore
		{
			
			public IUIText TitleText
			{
				get
				{
					return RequireCacheByObject<IUIText>("title-text");
				}
			}
			
			public ColorBurnButton CloseButton
			{
				get
				{
					return RequireLinks<ColorBurnButton>("close-button");
				}
			}
			
			public AnimatedButton RightArrow
			{
				get
				{
					return RequireLinks<AnimatedButton>("right-arrow");
				}
			}
			
			public AnimatedButton LeftArrow
			{
				get
				{
					return RequireLinks<AnimatedButton>("left-arrow");
				}
			}
			
			public CarvingsProgressBar CarvingsProgress
			{
				get
				{
					return RequireLinks<CarvingsProgressBar>("find-progress");
				}
			}
			
			public IUIText DescriptonText
			{
				get
				{
					return RequireCacheByObject<IUIText>("descripton-text");
				}
			}
			
			public MarksProgressDataGroup BuffMasteringDataGroup
			{
				get
				{
					return RequireView<MarksProgressDataGroup>("buff-mastering-data-group");
				}
			}
			
			public ButtonLinks PetDecorWidget
			{
				get
				{
					return RequireLinks<ButtonLinks>("pet-decor-widget");
				}
			}
			
			/// <summary>
			/// Looks up "icon" inside the decor widget, which is separate from the window's own
			/// Icon below.
			/// </summary>
			public uGUIMaterialImageEffect PetDecorEffect
			{
				get
				{
					return PetDecorWidget.GetComponentByObject<uGUIMaterialImageEffect>("icon");
				}
			}
			
			public RushButton RushButton
			{
				get
				{
					return RequireLinks<RushButton>("rush-button");
				}
			}
			
			public RushButton FeedButton
			{
				get
				{
					return RequireLinks<RushButton>("feed-button");
				}
			}
			
			public AnimatedButton GetPetCarvingsButton
			{
				get
				{
					return RequireLinks<AnimatedButton>("get-pet-carvings-button");
				}
			}
			
			public AnimatedButton PlaceButton
			{
				get
				{
					return RequireLinks<AnimatedButton>("place-button");
				}
			}
			
			public AnimatedButton ExchangePetButton
			{
				get
				{
					return RequireLinks<AnimatedButton>("exchange-pet-button");
				}
			}
			
			public AnimatedButton BuyOfferButton
			{
				get
				{
					return RequireLinks<AnimatedButton>("buy-offer-button");
				}
			}
			
			public AnimatedButton GoToChallenge
			{
				get
				{
					return RequireLinks<AnimatedButton>("go-to-challenge-button");
				}
			}
			
			public ImageQuick Icon
			{
				get
				{
					return GetComponentByObject<ImageQuick>("icon");
				}
			}
						
			/// <summary>
			/// Uses the same key as FoodWidgetButton, so one object is read as a view for its data
			/// and as button links for its clicks.
			/// </summary>
			public FoodWidgetLinks FoodWidget
			{
				get
				{
					return RequireView<FoodWidgetLinks>("food-widget");
				}
			}
			
			public AnimatedButton FoodWidgetButton
			{
				get
				{
					return RequireLinks<AnimatedButton>("food-widget");
				}
			}
			
			public IUIText LevelValues
			{
				get
				{
					return RequireCacheByObject<IUIText>("level-values-text");
				}
			}
			
			public LevelupPetProgressLinks PetProgress
			{
				get
				{
					return RequireLinks<LevelupPetProgressLinks>("pet-progress");
				}
			}
			
			public ParticleSystem LevelupParticle
			{
				get
				{
					return RequireComponentByObject<ParticleSystem>("levelup-glow");
				}
			}
			
			public PetNatureLinks PetNatureBacks
			{
				get
				{
					return RequireLinks<PetNatureLinks>("nature-backs");
				}
			}
		}
		
		/// <summary>
		/// None covers pets that are not Available and pets that have no building.
		/// </summary>
		public enum FeedingState
		{
			CanFeed,
			Speedup,
			None,
		}
		
		/// <summary>
		/// Progress bar with a star mark that is shown when the pet has a next-level buff star.
		/// </summary>
		public class LevelupPetProgressLinks : ProficiencyProgressBar
		{
			public MarksView Star
			{
				get
				{
					return RequireView<MarksView>("star");
				}
			}
		}
		
	}
}
