/*
 * Shows one building in the store list. SetData reads the lock state and free count from the
 * BuildingEntity, switches backgrounds and dimming, and activates one of two nested states:
 * ActiveState shows the price or pet cost, LockedState shows the lock reason. Pointer events from
 * the listener go first to a StoreItemInteractionHelper, which may emit a selection. Events the
 * helper does not use, and all events of a locked item, are passed on to the scroll rect so the
 * list can still scroll.
 */
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using IContext = Brineria.MVCS.IContext;

namespace Brineria.Game.UI.uGUI.Windows.Store
{
	public class StoreItemView : ItemRenderer<BuildingEntity>
	{
		public readonly Links _ = new Links();

		#region private fields

		protected bool isLocked;
		protected int freeCount;

		/// <summary>
		/// States are keyed by isLocked: false maps to NormalLayer and true maps to LockedLayer, as
		/// submitted in OnInitialize.
		/// </summary>
		protected readonly DataViewCollection<StoreItemView> states = new DataViewCollection<StoreItemView>();

		protected StoreItemInteractionHelper itemInteractionHelper = new StoreItemInteractionHelper();

		protected bool showBuildingCount = false;
        #endregion

        protected override void OnInitialize()
		{
			base.OnInitialize();
			Brineria.UI.UILinks.InitLinks(_, gameObject);

			states.SubmitViewState(false, _.NormalLayer);
			states.SubmitViewState(true, _.LockedLayer);

			EventListener.MinDeltaDistance = 40;
			EventListener.Trace += TraceInterationEventsHandler;
			// Init reads the icon's current anchored position and parent. This must run before the
			// icon is ever dragged, because those are the values it is returned to.
			itemInteractionHelper.Init(_.Icon, _.ThresholdRect, _.InRect, Dispatcher);
		}

		public override void SetData(BuildingEntity building)
		{
			base.SetData(building);
			// With null data only the base call runs, and the view keeps whatever it last showed.
			if (building == null) return;

			isLocked = building.IsLocked();
			freeCount = building.GetFreeCount();

			BRARIMEX.Utility.UnityTools.Activate(_.BackLocked, isLocked);
			BRARIMEX.Utility.UnityTools.Activate(_.BackNormal, !isLocked);
			// Locked items draw their icon and count text at 0.4 alpha; unlocked items use full
			// alpha.
			BRARIMEX.Utility.uGUITools.SetAlpha(_.Icon, isLocked ? 0.4f : 1f);
			BRARIMEX.Utility.uGUITools.SetAlpha(_.CountText as Text, isLocked ? 0.4f : 1f);
			UICreationTools.SetupButtonWithColorBurn(gameObject, !isLocked);
			
			states.ActivateState(isLocked, this);

			_.Attention.SetVisible(building.IsNew());

			_.Icon.NextOverrideSprite(building);
			freeCount = building.GetFreeCount();
			UpdateCountText();

			// The helper gets the new entity and is reset. Any drag guard or lifted icon left over
			// from earlier data is cleared before the item can be used again.
			itemInteractionHelper.item = building;
			itemInteractionHelper.dragFinished = false;
            itemInteractionHelper.ReleaseDraggedItem();
		}

		void TraceInterationEventsHandler(uGUIEventListener source)
		{
			// The || stops early for locked items, so ProcessEvent never runs for them and they
			// can be neither selected nor dragged. During the primary tutorial nothing is passed
			// to the scroll rect.
			if (isLocked || itemInteractionHelper.ProcessEvent(source))
			{
                if(!GameService.IsPrimaryTutorial())
                    uGUIEventListener.RouteScrollRectEvent(source);
            }
        }

		void UpdateCountText()
		{

			// With free copies the text is xNumber(freeCount). Otherwise it is NPerM(active, max);
			// for example, 2 active out of 5 gives NPerM(2, 5). When MaxCount is 0, the text is
			// empty.
			if (freeCount > 0)
			{
				_.CountText.SetText(TextService.Formatters.xNumber(freeCount));
			}
			else
			{
				var activeCount = this.Data.ActiveCount();
				var maxCount = this.Data.MaxCount();

				showBuildingCount = maxCount != 0;

				string countText = (showBuildingCount) ? TextService.Formatters.NPerM(activeCount, maxCount) : string.Empty;
				_.CountText.SetText(countText);
			}
		}

		public override void ReleaseResources()
		{
			// The nested count views are released first, then the icon sprite is cleared. The cast
			// on null picks the IHaveIcon overload of NextOverrideSprite.
			foreach (var view in _.ItemsDataGroup.itemViews)
			{
				view.ReleaseResources();
			}
			
			_.Icon.NextOverrideSprite((IHaveIcon)null);
		}

        #region Links

        public class Links : UILinksStore
		{
			public ActiveState NormalLayer { get { return RequireView<ActiveState>("normal-layer"); } }
			public LockedState LockedLayer { get { return RequireView<LockedState>("locked-layer"); } }
			public ImageQuick Icon { get { return GetComponentByObject<ImageQuick>("icon"); } }
			public Brineria.UI.IUIText CountText { get { return RequireCacheByObject<Brineria.UI.IUIText>("count-text", UIFactory.GetTextFunc); } }
			public Brineria.Game.UI.Symbols.ButtonLinks Price { get { return RequireLinks<Brineria.Game.UI.Symbols.ButtonLinks>("price"); } }
			public Brineria.UI.IUIText LockTxt { get { return RequireCacheByObject<Brineria.UI.IUIText>("lock-txt", UIFactory.GetTextFunc); } }
			public GameEntityCountConstDataGroup ItemsDataGroup { get { return this.RequireView<GameEntityCountConstDataGroup>("items-data-group"); } }
			public uGUIMaterialImageEffect ImageEffect { get { return RequireComponentByObject<uGUIMaterialImageEffect>("image-effect"); } }
			public View Attention { get { return RequireView<View>("attention"); } }

			public RectTransform ThresholdRect { get { return BRARIMEX.Utility.UnityTools.TryRectTransform(this["thrashold-rect"]); } }
			public RectTransform InRect { get { return BRARIMEX.Utility.UnityTools.TryRectTransform(this["in-rect"]); } }

			public GameObject BackLocked { get { return this["back-locked"]; } }
			public GameObject BackNormal { get { return this["back-normal"]; } }
		}
		#endregion

		public class ActiveState : State<StoreItemView>
		{
			public Brineria.Game.UI.Symbols.ButtonLinks _ = new Brineria.Game.UI.Symbols.ButtonLinks();

			protected override void OnInitialize()
			{
				base.OnInitialize();

				UILinks.TryInitLinks(_, gameObject);
			}


			/// <summary>
			/// Data is the owning StoreItemView and Data.Data is its building. ItemsDataGroup
			/// visibility is set several times, and the last call wins. With free copies it ends up
			/// hidden and the price reads Free with no icon. Without free copies it ends up visible
			/// only when the building has a pet.
			/// </summary>
			public override void UpdateState()
			{
				var building = this.Data.Data;

				var displayName = ViewTools.construction.GetDisplayName(building);
				_.Value.SetText(displayName);

				var isFreeCount = this.Data.freeCount > 0;
				this.Data._.ItemsDataGroup.SetVisible(isFreeCount);
				BRARIMEX.Utility.uGUITools.Activate(this.Data._.Price.Icon, !isFreeCount);
				this.Data._.Price.Value.SetText(TextService.BaseConstructionWindow.Free);

				Data._.ItemsDataGroup.SetVisible(!isFreeCount);
				if (!isFreeCount)
				{
					// Price
					var price = BuildingCalc.GetPrice(building, GameService.ActivePlayer, CurrencyType.Coins);
					// The coin price is checked first. If it is zero or below, the money price is
					// shown instead, even when that is also zero.
					if (price > 0)
						UpdatePrice(price, GameEntity.Coins);
					else
					{
						price = BuildingCalc.GetPrice(building, GameService.ActivePlayer, CurrencyType.Money);
						UpdatePrice(price, GameEntity.Money);
					}

					// Pet
					var pet = building.GetPet();
					var isPetAvailable = (pet != null);
					Data._.ItemsDataGroup.SetVisible(isPetAvailable);
					if (isPetAvailable)
					{
						Data._.ItemsDataGroup.SetData(pet.Price);
					}
				}
			}

			void UpdatePrice(int price, GameEntity costType)
			{
				var priceText = TextService.Formatters.Numeric(price);
				this.Data._.Price.Value.SetText(priceText);
				// The currency icon comes from the GameEntity's object cast to IHaveIcon.
				this.Data._.Price.Icon.NextOverrideSprite(costType.AsObject() as IHaveIcon);
			}
		}

		public class LockedState : State<StoreItemView>
		{
			public Brineria.Game.UI.Symbols.ButtonLinks _ = new Brineria.Game.UI.Symbols.ButtonLinks();

			protected override void OnInitialize()
			{
				base.OnInitialize();

				UILinks.TryInitLinks(_, gameObject);
            }

			/// <summary>
			/// The locked layer shows the same display name, plus the building's lock reason in
			/// Label.
			/// </summary>
			public override void UpdateState()
			{
				var building = this.Data.Data;

				var displayName = ViewTools.construction.GetDisplayName(building);
				_.Value.SetText(displayName);

				_.Label.SetText(building.GetLockReason());
			}
		}
	}
}
