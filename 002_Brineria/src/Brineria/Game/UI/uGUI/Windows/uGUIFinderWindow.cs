/*
 * Shows the items a collection requires, with a title naming the award item, the award item's
 * icon, and buttons to hire, find the next missing item, or close. OnInitialize binds the links,
 * subscribes the button clicks, and builds three item rows by cloning the first child under ITEMS.
 * OnRepaint fills those rows and buttons from Data.Collection. A watch on the player's inventory
 * marks the window and its rows dirty, so ownership counts stay current. Find clicks and row
 * clicks record an active item, pass it to ProfsTools, and make its row blink; the Find button
 * blinks instead only while no row is blinking.
 */
using System;
using Brineria.Motion;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Windows
{
	public class uGUIFinderWindow : uGUIWindow, global::System.IDisposable, Brineria.UI.IUIElement, Brineria.UI.IUIWindow, Brineria.Game.UI.IFinderWindow
	{
		/// <summary>
		/// Resolves child objects and symbol links by their link names; Initialize makes the Hire
		/// and Find buttons blink automatically.
		/// </summary>
		public class Linker : ElementLinker
		{
			public UnityEngine.GameObject Items => this["ITEMS"];

			public UnityEngine.UI.Text Title => this.GetComponentByObject<UnityEngine.UI.Text>("TITLE_TEXT");

			public Game.UI.Symbols.SliderLinks Time => this.RequireLinks<Game.UI.Symbols.SliderLinks>("TIME", null);

			public Game.UI.Symbols.AnimatedButton X => this.RequireLinks<Game.UI.Symbols.AnimatedButton>("X_BUTTON", null);

			public Game.UI.Symbols.AnimatedButton Buy => this.RequireLinks<Game.UI.Symbols.AnimatedButton>("BUY_BUTTON", null);

			public Game.UI.Symbols.AnimatedButton Hire => this.RequireLinks<Game.UI.Symbols.AnimatedButton>("HIRE_BUTTON", null);

			public Game.UI.Symbols.AnimatedButton Find => this.RequireLinks<Game.UI.Symbols.AnimatedButton>("FIND_BUTTON", null);

			public Game.UI.Symbols.AnimatedButton Slot => this.RequireLinks<Game.UI.Symbols.AnimatedButton>("SLOT", null);

			public UnityEngine.RectTransform ZoneSize => this["ZONE_SIZE"].TryRectTransform();

			public override void Initialize()
			{
				base.Initialize();
				Hire.AutoPlayBlink = true;
				Find.AutoPlayBlink = true;
			}
		}

		public readonly Linker _ = new Linker();

		protected global::System.Collections.Generic.List<Game.UI.uGUI.Windows.Elements.uGUIFinderItem> items;

		protected BRARIMEX.Reactive.PropertyWatch inventoryWatch;

		/// <summary>
		/// Hides creature work-clock hovers while this window is visible. It stays null until
		/// UIService becomes available.
		/// </summary>
		protected ITicket workersClockTicket;

		protected Brineria.ResourceSystem.Reference profIconRef;

		public Game.UI.Data.FinderWindowData Data => GetLazyViewDataAs<Game.UI.Data.FinderWindowData>();

		public FinderWindow Tools => FinderWindow.Mono;

		public ProfsWindowTools ProfsTools => ProfsWindowTools.Mono;

		public uGUIFinderWindow()
		{
			// Each sprite this reference loads is applied as the Slot button's override icon.
			// OnRepaint requests the sprite by the award item's icon path.
			profIconRef = Brineria.ResourceSystem.Reference.Create(delegate(Brineria.ResourceSystem.Reference x)
			{
				_.Slot.Icon.SetOverrideSprite(x.AsSprite());
			});
		}

		protected override void OnVisibleChanged()
		{
			base.OnVisibleChanged();
			if (workersClockTicket != null)
			{
				workersClockTicket.IsActive = base.Visible;
			}
			// Row blinking stops on every visibility change, whether the window is shown or
			// hidden.
			StopBlinkItems();
		}

		protected override Brineria.Motion.MotionComponent CreateDefaultVisibilityMotion()
		{
			Brineria.Motion.MotionComponent motionComponent = base.CreateDefaultVisibilityMotion();
			motionComponent.Playback.Options.Duration(0.5f);
			return motionComponent;
		}

		protected override void InitializeVisibilityMotion()
		{
			base.InitializeVisibilityMotion();
			Brineria.Motion.TransformMoveMotion item = _.GameObject.RequireComponent(delegate(Brineria.Motion.TransformMoveMotion x)
			{
				// The window starts one zone height below its position (height 300 gives a start
				// of (0, -300, 0)) and slides up to its current local position with a back ease.
				// The height comes from ZONE_SIZE if present, otherwise from this object's rect,
				// otherwise from the window RectTransform.
				x.from.UseConstant(new UnityEngine.Vector3(0f, 0f - (_.ZoneSize ?? _.GameObject.TryRectTransform() ?? RectTransform).GetLocalSize().y), false);
				x.to.UseConstant(base.LocalPosition, false);
				Brineria.Motion.EaseTools.UseBackEase(x.Playback.Ease, 0.3f, Brineria.Motion.EasingMode.EaseOut);
				x.Playback.Options.Duration(0.5f);
			});
			visibilityMotions.Add(item);
			// Advancing to 0 puts the window in its start pose before it is first shown.
			item.AdvanceTo(0f);
		}

		protected override void OnInitialize()
		{
			windowType = WindowType.Unknown;
			Brineria.UI.UILinks.InitLinks(_, base.gameObject);
			base.OnInitialize();
			// The ticket may be created after this method returns, which is why the visibility
			// handler checks it for null.
			BRARIMEX.ServiceLocation.Services.Wait(typeof(UIService), delegate(BRARIMEX.ServiceLocation.IServiceLocator locator, object o)
			{
				workersClockTicket = (o as UIService).CreateHideTicket(GameHoverType.CreatureWorkClock);
				workersClockTicket.IsActive = base.Visible;
			});
			BRARIMEX.Utility.UnityTools.AttachTo(BRARIMEX.Utility.UnityTools.TryTransform(_.ZoneUI as UnityEngine.Component), base.transform, true);
			// X closes the window through its animation and cannot execute during the tutorial.
			// OnRepaint hides X whenever it cannot execute.
			_.X.onClick = Command.Create((ICommand x) => AnimateVisibility(setVisible: false), (ICommand x) => !HUDWindow.Mono.IsTutorial);
			_.X.Events.TrySubscribe(UnityEngine.EventSystems.EventTriggerType.PointerClick, delegate
			{
				_.X.onClick.TryExecute();
			});
			_.Hire.Events.TrySubscribe(UnityEngine.EventSystems.EventTriggerType.PointerClick, HireButtonOnClick);
			_.Find.Events.TrySubscribe(UnityEngine.EventSystems.EventTriggerType.PointerClick, FindButtonOnClick);
			_.Buy.Events.TrySubscribe(UnityEngine.EventSystems.EventTriggerType.PointerClick, BuyButtonOnClick);
			_.Buy.Style.SetState(Brineria.UI.ColorState.DISABLED);
			InitializeItems();
		}

		/// <summary>
		/// Tops the list up to three rows, using the first row, or else the first child under
		/// ITEMS, as the template for clones. If ITEMS is missing, the list stays empty.
		/// </summary>
		private void InitializeItems()
		{
			if (items == null)
			{
				items = new global::System.Collections.Generic.List<Game.UI.uGUI.Windows.Elements.uGUIFinderItem>(3);
			}
			Game.UI.uGUI.Windows.Elements.uGUIFinderItem template = items.GetByIndex(0);
			if (template == null)
			{
				if (_.Items == null)
				{
					return;
				}
				template = _.Items.transform.GetChild(0).RequireComponent<Game.UI.uGUI.Windows.Elements.uGUIFinderItem>();
				if (template == null)
				{
					return;
				}
				if ((bool)template)
				{
					InitializeItem(template);
					items.Add(template);
				}
			}
			while (items.Count < 3)
			{
				Game.UI.uGUI.Windows.Elements.uGUIFinderItem clone = template.CloneAsIs();
				InitializeItem(clone);
				items.Add(clone);
			}
		}

		private void InitializeItem(Game.UI.uGUI.Windows.Elements.uGUIFinderItem item)
		{
			if (!(item == null))
			{
				item.Window = this;
				item.Buy += OnBuyItem;
				item.Click += OnFindItem;
			}
		}

		protected override void OnRepaint()
		{
			base.OnRepaint();
			ItemCollectionEntity collection = Data.Collection;
			global::System.Collections.Generic.List<ItemCount> list = collection?.Items;
			ItemEntity itemEntity = collection?.Award.Item.AsItem();
			bool canHire = ProfsTools.CanHire(collection);
			string text = string.Format(TextService.FinderWindow.LookingFor, Lang.GetText(itemEntity?.Name));
			int coinsPrice = ProfsTools.GetCoinsPrice(collection);
			// Because canBuyForCoins is false, showBuy is false and showFind equals !canHire, so
			// exactly one of Find and Hire is shown.
			bool canBuyForCoins = false;
			_.X.CanvasGroup.SetVisible(CommandExtensions.CanExecuteOrNull(_.X.onClick));
			_.Title.SetText(text);
			profIconRef.NextSprite((itemEntity == null) ? AssetUri.Empty : itemEntity.GetIconPath());
			bool showBuy = !canHire && canBuyForCoins;
			_.Buy.CanvasGroup.SetVisible(showBuy);
			if (showBuy)
			{
				_.Buy.Value.SetText(coinsPrice.ToString("N0"));
			}
			bool showFind = !canHire && !canBuyForCoins;
			_.Find.CanvasGroup.SetVisible(showFind);
			if (showFind)
			{
				_.Find.Label.SetText("Find next");
				// The Find button blinks only when no row is blinking, so the hint points at a row
				// or at Find, never both.
				if (!HasAnyBlinkItem())
				{
					Brineria.Motion.uGUIColorBurnMotion findMotion = _.Find.ColorMotion;
					findMotion.UseOverrideByName(UICreationTools.BLINK);
					findMotion.Continue();
				}
			}
			_.Hire.CanvasGroup.SetVisible(canHire);
			if (canHire)
			{
				_.Hire.Label.SetText(TextService.ProfsWindow.Hire);
				_.Hire.ColorMotion.Continue();
			}
			// Once the player owns the required count (say 5 of 5), the active item is cleared.
			// Otherwise its row is found by item id and blinks again. This lookup matches against
			// the rows' items from the previous repaint, because the rows are reassigned below.
			if (Data.ActiveItem != null)
			{
				int owned = Data.Player.Inventory.Count(Data.ActiveItem);
				int required = Data.ActiveItem.Count;
				if (owned >= required)
				{
					Data.ActiveItem = null;
				}
				else
				{
					Game.UI.uGUI.Windows.Elements.uGUIFinderItem blinkItem = items.Find((Game.UI.uGUI.Windows.Elements.uGUIFinderItem x) => x.ItemCount?.ItemID == Data.ActiveItem.ItemID);
					if (blinkItem != null)
					{
						BlinkItem(blinkItem);
					}
				}
			}
			for (int i = 0; i < items.Count; i++)
			{
				items[i].ItemCount = list.GetByIndex(i);
			}
		}

		/// <summary>
		/// Only passes dirtiness on to the rows; base.OnSetDirty is not called here.
		/// </summary>
		protected override void OnSetDirty()
		{
			int i = 0;
			for (int count = items.TryCount(); i < count; i++)
			{
				items[i].SetDirty();
			}
		}

		protected override void OnViewDataPropertyChanged(object source, global::System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnViewDataPropertyChanged(source, e);
			if (inventoryWatch == null)
			{
				// The watch is created on the first data change. On every change its subject is
				// pointed at the current player's inventory, so a player change moves the
				// subscription with it.
				inventoryWatch = new BRARIMEX.Reactive.PropertyWatch(null, null, false, OnInvetoryPropertyChanged);
			}
			Player player = PlayerExtensions.GetPlayer(Data);
			inventoryWatch.Subject = player?.Inventory;
		}

		private void OnInvetoryPropertyChanged(object x, global::System.ComponentModel.PropertyChangedEventArgs a)
		{
			SetDirty();
			items.TryForEach(delegate(Game.UI.uGUI.Windows.Elements.uGUIFinderItem item)
			{
				item.SetDirty();
			});
		}

		private void FindButtonOnClick(Brineria.UI.uGUI.uGUIEventListener source)
		{
			OpenItemAssist(Tools.GetNextToFind(PlayerExtensions.GetPlayer(Data), Data.Collection));
		}

		/// <summary>
		/// A null request does nothing. Otherwise the matching row, which may be null, is found
		/// before the active item is set, and BlinkItem tolerates a missing row.
		/// </summary>
		private void OpenItemAssist(ItemCount itemRequest)
		{
			if (itemRequest == null)
			{
				return;
			}
			Game.UI.uGUI.Windows.Elements.uGUIFinderItem view = items.Find((Game.UI.uGUI.Windows.Elements.uGUIFinderItem x) => x.ItemCount?.ItemID == itemRequest.ItemID);
			Data.ActiveItem = itemRequest;
			ProfsTools.FindWorkerItem(Data.Collection, itemRequest);
			BlinkItem(view);
		}

		private void HireButtonOnClick(Brineria.UI.uGUI.uGUIEventListener source)
		{
			// A non-negative result from NewHireWorker closes the window through its animation.
			if (Tools.NewHireWorker(Data.Collection) >= 0)
			{
				AnimateVisibility(setVisible: false);
			}
		}

		private void BuyButtonOnClick(Brineria.UI.uGUI.uGUIEventListener source)
		{
		}

		private void OnFindItem(Brineria.UI.uGUI.uGUIElement source)
		{
			Game.UI.uGUI.Windows.Elements.uGUIFinderItem item = source as Game.UI.uGUI.Windows.Elements.uGUIFinderItem;
			if (item == null)
			{
				return;
			}
			Player player = PlayerExtensions.GetPlayer(Data);
			if (player != null)
			{
				int owned = Data.Player.Inventory.Count(item.ItemCount);
				int required = item.ItemCount?.Count ?? 0;
				// Owning fewer than required (2 of 3) starts assistance for that row's item;
				// owning 3 of 3 does nothing.
				if (!(owned >= required))
				{
					OpenItemAssist(item.ItemCount);
				}
			}
		}

		private void OnBuyItem(Brineria.UI.uGUI.uGUIElement source)
		{
			Game.UI.uGUI.Windows.Elements.uGUIFinderItem item = source as Game.UI.uGUI.Windows.Elements.uGUIFinderItem;
			if (item != null)
			{
				ProfsTools.BuyItem(this, item.ItemCount.GetItem());
				item.SetDirty();
			}
		}

		private void BlinkItem(Game.UI.uGUI.Windows.Elements.uGUIFinderItem view)
		{
			StopBlinkItems();
			// Other rows always stop blinking first. The row blinks only if the active player has
			// a free worker, and in that case the Find button's blink is stopped and its override
			// cleared.
			if (!(view == null) && GameService.ActivePlayer.Staff.HasFreeWorker())
			{
				view.Blink();
				Brineria.Motion.uGUIColorBurnMotion findMotion = _.Find.ColorMotion;
				findMotion.Stop();
				findMotion.ClearOverride();
			}
		}

		private bool HasAnyBlinkItem()
		{
			int i = 0;
			for (int count = items.Count; i < count; i++)
			{
				Game.UI.uGUI.Windows.Elements.uGUIFinderItem item = items[i];
				if (!(item == null) && item.IsBlinking())
				{
					return true;
				}
			}
			return false;
		}

		private void StopBlinkItems()
		{
			int i = 0;
			for (int count = items.Count; i < count; i++)
			{
				Game.UI.uGUI.Windows.Elements.uGUIFinderItem item = items[i];
				if (!(item == null))
				{
					item.StopBlink();
				}
			}
		}

		protected override void OnLostFocus(FocusScope scope)
		{
			// Stays open only when focus moved to a construction focus on a finished building with
			// FlowItemContractOffer assigned or initializing. Otherwise it closes unless it still
			// holds UI focus; unlike the controller, there is no window-type or layout check.
			UIConstructionFocus constructionFocus = scope.ActiveFocus as UIConstructionFocus;
			bool keepOpen = constructionFocus != null;
			if (keepOpen)
			{
				keepOpen &= !constructionFocus.View.PlayerBuilding.IsUnderConstruction();
				keepOpen &= constructionFocus.AssignedOrInitializing("FlowItemContractOffer");
			}
			if (keepOpen)
			{
				return;
			}
			if (!focusObject.HasFocusOf(FocusService.Mono.UI))
			{
				((IUIElement)this).Close(true);
			}
		}

		public override global::System.Collections.Generic.IEnumerable<UnityEngine.GameObject> GetAutomationButtons(Brineria.Automation.IAutomationActor actor)
		{
			// Automation is offered each unfinished row in order, then Hire, then X.
			for (int i = 0; i < items.Count; i++)
			{
				Game.UI.uGUI.Windows.Elements.uGUIFinderItem item = items[i];
				if (!item.IsDone)
				{
					yield return item.gameObject;
				}
			}
			yield return _.Hire.GameObject;
			yield return _.X.GameObject;
		}
	}
}
