/*
 * Keeps two child panels, a finder and a work-execution panel, in step with a layout value, so
 * that when one opens the other is closed first. DataObject routes both children's data through
 * one shared lazy dictionary and re-raises their property changes. OnInitialize hands that same
 * dictionary to each child's view data. Setting Layout, or a child raising its close event, steps
 * the layout and marks the controller dirty. OnRepaint then opens the chosen panel, but only once
 * the other has finished animating out; layout None closes both children and the controller
 * itself.
 */
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Extensions;
using BRARIMEX.Reactive;
using BRARIMEX;

namespace Brineria.Game.UI.uGUI.Windows
{
	public class uGUIFinderController : uGUIWindow
	{
		public enum LayoutType
		{
			None = 0,
			ProfCollection = 1,
			WorkExecution = 2
		}

		/// <summary>
		/// Both inner data objects get the same lazy dictionary, so a value set through either one
		/// lands in the same store. Their change events are raised again from this object, so
		/// anyone watching the controller's data sees them.
		/// </summary>
		public class DataObject : UIViewData
		{
			protected Brineria.Game.UI.Data.FinderWindowData finder;

			protected Brineria.Game.UI.Data.WorkExecutionWindowData workExecution;

			public ItemCollectionEntity Collection
			{
				get
				{
					return finder.Collection;
				}
				set
				{
					finder.Collection = value;
				}
			}

			public ItemCount ActiveItem
			{
				get
				{
					return finder.ActiveItem;
				}
				set
				{
					finder.ActiveItem = value;
				}
			}

			public PlayerBuilding Construction
			{
				get
				{
					return workExecution.Construction;
				}
				set
				{
					workExecution.Construction = value;
				}
			}

			public PlayerContract Contract
			{
				get
				{
					return workExecution.Contract;
				}
				set
				{
					workExecution.Contract = value;
				}
			}

			public DataObject()
			{
				System.Collections.Generic.IDictionary<string, object> lazyDictionary = LazyDictionary;
				finder = new Brineria.Game.UI.Data.FinderWindowData();
				finder.ReplaceDictionary(lazyDictionary);
				finder.WatchAnyProperty(delegate(object x, System.ComponentModel.PropertyChangedEventArgs e)
				{
					OnPropertyChanged(e);
				}, false);
				workExecution = new Brineria.Game.UI.Data.WorkExecutionWindowData();
				workExecution.ReplaceDictionary(lazyDictionary);
				workExecution.WatchAnyProperty(delegate(object x, System.ComponentModel.PropertyChangedEventArgs e)
				{
					OnPropertyChanged(e);
				}, false);
			}
		}

		protected LayoutType layout;

		protected uGUIFinderWindow finder;

		protected uGUIWorkExecutionWindow workExecution;

		protected Brineria.UI.uGUI.uGUIElement[] layoutObjects = BRARIMEX.Arrays<Brineria.UI.uGUI.uGUIElement>.Empty;

		protected readonly Brineria.UI.UILinksStore _ = new Brineria.UI.UILinksStore();

		protected Tickets.Ticket.Lazy halfVisibleHUD = GameTickets.HalfVisibleHUD.GetLazy();

		protected Tickets.Ticket.Lazy blockConstructionHovers = GameTickets.BlockConstructionHoverHighlight.GetLazy();

		public DataObject Data
		{
			get
			{
				return GetLazyViewDataAs<DataObject>();
			}
		}

		public uGUIFinderWindow Finder
		{
			get
			{
				return finder;
			}
		}

		public uGUIWorkExecutionWindow WorkExecution
		{
			get
			{
				return workExecution;
			}
		}

		public LayoutType Layout
		{
			get
			{
				return layout;
			}
			set
			{
				// Values below None are clamped to None. For example, Layout-- from None would
				// give -1, which is stored as None.
				reactive.SetProperty(ref layout, (value >= LayoutType.None) ? value : LayoutType.None, "Layout");
			}
		}

		public override bool CanRepaint()
		{
			if (!base.CanRepaint())
			{
				return false;
			}
			// Repaint is held back while either child is still in a visibility transition, so
			// OnRepaint never acts on a panel that is mid-animation. Null entries are skipped by
			// the truthiness check.
			return layoutObjects.IndexOf((uGUIElement x) => x && x.IsVisibilityTransition) < 0;
		}

		public void HideWorkExecution()
		{
			if (layout == LayoutType.WorkExecution)
			{
				// This goes through the clamping setter: WorkExecution (2) becomes ProfCollection
				// (1), so hiding work execution falls back to the finder panel.
				Layout--;
				SetDirty();
			}
		}

		public override void AnimateVisibility(bool setVisible)
		{
			base.AnimateVisibility(setVisible);
			// Both tickets follow the requested visibility as soon as the animation starts.
			// OnVisibleChanged sets them to the actual Visible state afterwards.
			halfVisibleHUD.IsActive = (blockConstructionHovers.IsActive = setVisible);
		}

		protected override void OnVisibleChanged()
		{
			base.OnVisibleChanged();
			bool visible = Visible;
			blockConstructionHovers.IsActive = visible;
			halfVisibleHUD.IsActive = visible;
		}

		protected override void OnInitialize()
		{
			windowType = WindowType.Context;
			base.OnInitialize();
			Brineria.UI.UILinks.InitLinks(_, base.gameObject);
			finder = _.GetComponentByObject<uGUIFinderWindow>("FINDER");
			workExecution = _.GetComponentByObject<uGUIWorkExecutionWindow>("WORK_EXECUTION");
			// Each child is looked up by link name first and falls back to the registry. Either
			// can still be null, which the checks below and the loops allow for.
			layoutObjects = new uGUIElement[2]
			{
				finder ?? (finder = uGUIRegistry.Get<uGUIFinderWindow>()),
				workExecution ?? (workExecution = uGUIRegistry.Get<uGUIWorkExecutionWindow>())
			};
			if ((bool)finder)
			{
				finder.Events.AddEvent(EVENT_CLOSE, OnFinderClose);
			}
			if ((bool)workExecution)
			{
				workExecution.Events.AddEvent(EVENT_CLOSE, OnWorkExecutionClose);
			}
			// Children read and write the same dictionary as DataObject, so data set on the
			// controller reaches both panels.
			System.Collections.Generic.IDictionary<string, object> lazyDictionary = Data.LazyDictionary;
			int i = 0;
			for (int count = layoutObjects.Length; i < count; i++)
			{
				uGUIElement element = layoutObjects[i];
				if (!(element == null))
				{
					element.ViewData.ReplaceDictionary(lazyDictionary);
				}
			}
		}

		/// <summary>
		/// The controller has no motion of its own; visibility animation is left to the two
		/// children.
		/// </summary>
		protected override void InitializeVisibilityMotion()
		{
		}

		protected override Brineria.Motion.MotionComponent CreateDefaultVisibilityMotion()
		{
			return null;
		}

		protected override void OnRepaint()
		{
			base.OnRepaint();
			switch (layout)
			{
			// Covers None: both children close, and so does the controller.
			default:
				((IUIElement)workExecution).Close(true);
				((IUIElement)finder).Close(true);
				((IUIElement)this).Close(true);
				break;
			case LayoutType.ProfCollection:
			{
				// A visible work-execution panel is closed first. If its close animation is still
				// running, the finder is not opened on this pass.
				bool canOpenFinder = true;
				if (workExecution.GetVisible())
				{
					((IUIElement)workExecution).Close(true);
					if (workExecution.IsVisibilityTransition)
					{
						canOpenFinder = false;
					}
				}
				if (canOpenFinder)
				{
					((IUIElement)finder).Open(true);
					finder.FocusObject.Attach("BOTTOM");
				}
				break;
			}
			case LayoutType.WorkExecution:
			{
				bool canOpenWorkExecution = true;
				if (finder.GetVisible())
				{
					((IUIElement)finder).Close(true);
					if (finder.IsVisibilityTransition)
					{
						canOpenWorkExecution = false;
					}
				}
				if (canOpenWorkExecution)
				{
					((IUIElement)workExecution).Open(true);
					workExecution.FocusObject.Attach("BOTTOM");
				}
				break;
			}
			}
		}

		protected override void OnSetDirty()
		{
			// Dirtiness is passed on to both children so they repaint along with the controller.
			base.OnSetDirty();
			int i = 0;
			for (int count = layoutObjects.Length; i < count; i++)
			{
				uGUIElement element = layoutObjects[i];
				if (!(element == null))
				{
					element.SetDirty();
				}
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// The field is written directly rather than through the Layout setter.
			layout = LayoutType.None;
			int i = 0;
			for (int count = layoutObjects.Length; i < count; i++)
			{
				if (!(layoutObjects[i] == null))
				{
					((IUIElement)layoutObjects[i]).Close(true);
				}
			}
		}

		private void OnFinderClose(uGUIObject source)
		{
			// Closing the finder while in ProfCollection drops the layout to None, so the next
			// repaint closes the controller too.
			if (layout == LayoutType.ProfCollection)
			{
				Layout--;
			}
			SetDirty();
		}

		private void OnWorkExecutionClose(uGUIObject source)
		{
			// Closing work execution drops the layout to ProfCollection, which reopens the finder
			// on the next repaint. SetDirty runs in either case.
			if (layout == LayoutType.WorkExecution)
			{
				Layout--;
			}
			SetDirty();
		}

		protected override void OnLostFocus(FocusScope scope)
		{
			// Main windows are never closed here. Any other window stays open only if focus moved
			// to a construction focus on a finished building that has FlowItemContractOffer
			// assigned or initializing, and the layout is ProfCollection. Otherwise it closes,
			// unless it still holds UI focus.
			if (windowType != WindowType.Main)
			{
				UIConstructionFocus activeFocus = scope.ActiveFocus as UIConstructionFocus;
				bool keepOpen = true;
				keepOpen &= activeFocus != null;
				if (activeFocus != null)
				{
					keepOpen &= !activeFocus.View.PlayerBuilding.IsUnderConstruction();
				}
				if (activeFocus != null)
				{
					keepOpen &= activeFocus.AssignedOrInitializing("FlowItemContractOffer");
				}
				keepOpen &= layout == LayoutType.ProfCollection;
				if (!keepOpen && !focusObject.HasFocusOf(FocusService.Mono.UI))
				{
					((IUIElement)this).Close(true);
				}
			}
		}

		public override bool IsAutomationAvailable()
		{
			return false;
		}
	}
}
