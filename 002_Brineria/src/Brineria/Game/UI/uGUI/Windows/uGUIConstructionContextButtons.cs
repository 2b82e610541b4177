/*
 * Builds and drives the context window of buttons shown for a selected player building: move,
 * decorate, destroy, instant completion for coins or money, upgrade, contract launch, collect, pet
 * showcase, floor cheats and pooled job, trade and storage buttons. OnInitialize resolves the
 * named links once, wires every click handler and sets up the visibility motions. Each repaint
 * borrows a ConstructionInfoLayout, runs the full layout pass, then rebuilds the content layout
 * and refreshes the timed values. Between repaints, LateUpdate refreshes contract time and price
 * about once per second and requests a repaint when the contract's ready state changes.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.AI;
using Brineria.Game.Automation;
using Brineria.Game.Data;
using Brineria.Game.Jobs;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows.Elements;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Motion;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Brineria.Automation;

namespace Brineria.Game.UI.uGUI.Windows
{
	public class uGUIConstructionContextButtons : uGUIWindow
	{
		#region Data
		/// <summary>
		/// Resolves child objects of the window by string key; every property looks its object up
		/// again on each read rather than caching it, so links are only valid after InitLinks has
		/// run on the window's game object.
		/// </summary>
		public class Linker : UILinksStore
		{
			public MotionComponent Visibility
			{
				get { return this.GetComponentByObject< MotionComponent >("VISIBILITY"); }
				set { this.SetComponentByObject("VISIBILITY", value); }
			}

			public ButtonLinks TitleOnly { get { return this.RequireLinks< ButtonLinks >("TITLE_ONLY"); } }
			public ButtonLinks Title { get { return this.RequireLinks< ButtonLinks >("TITLE"); } }

			public GameObject Content
			{ 
				get { return this[ "CONTENT"]; }
			}
			public RectTransform ContentRect
			{ 
				get { return this[ "CONTENT"].TryRectTransform(); }
			}
			public LayoutGroup ContentLayout
			{ 
				get { return this.GetComponentByObject< LayoutGroup >("CONTENT"); }
			}

			public ButtonLinks Move { get { return this.RequireLinks< ButtonLinks >("MOVE"); } }
			public ButtonLinks Decorate { get { return this.RequireLinks< ButtonLinks >("DECORATE"); } }
			public ButtonLinks Destroy { get { return this.RequireLinks< ButtonLinks >("DESTROY"); } }
			public ButtonLinks Coins { get { return this.RequireLinks< ButtonLinks >("COMPLETE_NOW_COINS"); } }
			public ButtonLinks Money { get { return this.RequireLinks< ButtonLinks >("COMPLETE_NOW_MONEY"); } }
			public Upgrade Upgrade { get { return this.RequireLinks< Upgrade >("UPGRADE"); } }
			public AnimatedButton Contract { get { return this.RequireLinks< AnimatedButton >("CONTRACT"); } }

			public AnimatedButton City { get { return this.RequireLinks< AnimatedButton >("CONTRACT"); } }
			public uGUIJobContextButton Job { get { return this.RequireComponentByObject< uGUIJobContextButton >("JOB"); } }
			public uGUITradeContextButton Trade { get { return this.RequireComponentByObject< uGUITradeContextButton >("TRADE"); } }
			public ButtonLinks PetShowCase { get { return this.RequireLinks< AnimatedButton >( "TRAVEL" ); } }

			public uGUIStorageContextButton Storage { get { return this.RequireComponentByObject< uGUIStorageContextButton >("STORAGE"); } }

			public ButtonLinks Collect 		{ get { return this.RequireLinks< ButtonLinks >("COLLECT"); } }
			public GameObject Floors { get { return this["FLOORS"]; } }
			public GameObject FloorUp { get { return this["FLOOR_MORE"]; } }
			public GameObject FloorDown { get { return this["FLOOR_LESS"]; } }

		}
		/// <summary>
		/// Shared link store used by every method below; OnInitialize and Reposition fill it
		/// through InitLinks.
		/// </summary>
		public readonly Linker @_ = new Linker();

		/// <summary>
		/// Upgrade button links: a label, value and icon for the idle state, a time slider for a
		/// running contract, a floor level slider, and an arrows object that is shown only while a
		/// contract exists.
		/// </summary>
		public class Upgrade : AnimatedButton
		{
		    public Text Label { get { return GetComponentByObject< Text >("VALUE_LABEL"); } }
		    public Text Value { get { return GetComponentByObject< Text >("VALUE_TEXT"); } }
		    public Image Icon { get { return GetComponentByObject< Image >("VALUE_ICON"); } }
	        
	        public SliderLinks Time { get { return this.RequireLinks< SliderLinks >("TIME"); } }
	        public SliderLinks Level { get { return this.RequireLinks< SliderLinks >("LEVEL"); } }
	        public GameObject Arrows { get { return this[ "ARROWS" ]; } }
		}
		#endregion

		protected uGUIConstructionContextButtons()
		{
			retryEventsWhenClickOut = true;
		}

		public ContextWindow Tools
		{
			get { return ContextWindow.Mono; }
		}

		public ConstructionContextData Data
		{
			// View data is read lazily on each access, so Construction may be null until data is
			// assigned; the update methods check for that before using it.
			get { return this.GetLazyViewDataAs< ConstructionContextData >(); }
		}

		#region Property
		/// <summary>
		/// Button component taken from the Contract link; its active state decides whether the
		/// money and coin buttons act on the contract or on the construction.
		/// </summary>
		protected uGUILaunchContractButton contractButton;
		/// <summary>
		/// Borrowed from the ConstructionInfoLayout pool only for the duration of OnRepaint and
		/// null at all other times.
		/// </summary>
		protected ConstructionInfoLayout infoLayout;
		protected DynamicArray< RectTransform > rectTransforms;

		protected DynamicArray< JobEntity > jobs;
		protected DynamicArray< uGUIJobContextButton > jobViews;

		protected DynamicArray< ItemEntity > trades;
		protected DynamicArray< uGUITradeContextButton > tradeViews;

		protected DynamicArray< PlayerStorage > storages;
		protected DynamicArray< uGUIStorageContextButton > storageViews;

		/// <summary>
		/// Seconds accumulated since the last one-second tick in LateUpdate.
		/// </summary>
		protected float time;
		protected int updateCount = 0;
		/// <summary>
		/// Last ready state seen by UpdateDynamicLayout, used to detect when it changes.
		/// </summary>
		protected bool wasContractReady;

		protected StyleComponentCache upgradeStyles;
		#endregion

		protected override MotionComponent CreateDefaultVisibilityMotion()
		{
			MotionComponent motion = base.CreateDefaultVisibilityMotion();
			// Overrides the base motion's length to half a second, matching the slide motion built
			// in OnInitialize.
			motion.Playback.Options.Duration(0.5f);

			return motion;
		}

		[ContextMenu("Reposition")]
		public void Reposition()
		{
			// Lets the context-menu command run in the editor before OnInitialize has resolved the
			// links.
			if ( !initialized )
			{
				@_.InitLinks( gameObject );
			}

			uGUITools.TryRebuild( @_.ContentLayout );
		}

		public Vector2 space;

		/// <summary>
		/// Lays buttons out side by side, centred horizontally in the content rect. Total width is
		/// the sum of widths plus one gap between each pair; for example, widths 100 and 60 with
		/// space.x 10 give 170, and in a 300-wide content the first starts at x 65 and the second
		/// at 65+100+10 = 175. The y of every button stays 0. An empty list moves nothing.
		/// </summary>
		public void Reposition( IList< RectTransform > buttons )
		{
			Vector2 size = Vector2.zero;
			IList< RectTransform > children = buttons;
			for( int i = 0, n = children.Count; i < n; i++ )
			{
				RectTransform child = children[ i ];
				Vector2 csize = child.GetLocalSize();
				size.x += csize.x;
				if ( i < n - 1 ) size.x += space.x;
				size.y = Mathf.Max( size.y, csize.y );
			}

			Vector2 pos = Vector2.zero;
			Vector2 csz = @_.ContentRect.GetLocalSize();
			pos.x = (csz.x - size.x) / 2f;
			for( int i = 0, n = children.Count; i < n; i++ )
			{
				RectTransform child = children[ i ];
				child.anchoredPosition = pos;
				child.SetLocalPosition( pos );
				pos.x += child.sizeDelta.x + space.x;
			}
		}

		protected override void OnInitialize()
		{
			// Collections are created before anything else here, because the InitJobView,
			// InitTradeView and InitStorageView calls later in this method add to them.
			rectTransforms = new DynamicArray<RectTransform>();
			jobs = new DynamicArray< JobEntity >();
			jobViews = new DynamicArray< uGUIJobContextButton >();
			trades = new DynamicArray< ItemEntity >();
			tradeViews = new DynamicArray< uGUITradeContextButton >();
			storages = new DynamicArray< PlayerStorage >();
			storageViews = new DynamicArray< uGUIStorageContextButton >();

			windowType = WindowType.Context;
			base.OnInitialize();
			@_.InitLinks( gameObject );

			// Only links that resolved to an object join the rect list, so a prefab without a
			// given button just skips it.
			if ( @_.Move.GameObject )
			{
				rectTransforms.Add(@_.Move.GameObject.TryRectTransform());
			}
			if ( @_.Money.GameObject )
			{
				rectTransforms.Add(@_.Money.GameObject.TryRectTransform());
			}
			if ( @_.Coins.GameObject )
			{
				rectTransforms.Add(@_.Coins.GameObject.TryRectTransform());
			}
			if ( @_.Decorate.GameObject )
			{
				rectTransforms.Add(@_.Decorate.GameObject.TryRectTransform());
			}
			if ( @_.Upgrade.GameObject )
			{
				rectTransforms.Add(@_.Upgrade.GameObject.TryRectTransform());
			}
			if ( @_.Contract.GameObject )
			{
				rectTransforms.Add( @_.Contract.GameObject.TryRectTransform() );
			}
			if ( @_.Job )
			{
				InitJobView( @_.Job );
			}
			if ( @_.Trade )
			{
				InitTradeView( @_.Trade );
			}
			if ( @_.Storage )
			{
				InitStorageView( @_.Storage );
			}

			@_.Upgrade.Level.GameObject.RequireComponent<uGUIDelimitedSlider>();
			contractButton = @_.Contract.GameObject.RequireComponent< uGUILaunchContractButton >();
			// When the prefab supplies no visibility motion, a slide is added that starts 20 units
			// plus the window's own height below its rest position and eases back to zero over
			// half a second.
			if ( @_.Visibility == null )
			{
				@_.Visibility = gameObject.RequireComponent< TransformMoveMotion >( ( x ) =>
				{
					x.Playback.Options.Duration(0.5f);
					EaseTools.UseBackEase( x.Playback.Ease, 0.3f, EasingMode.EaseOut );
					x.from.UseConstant( new Vector3( 0f, -20f - uGUITools.GetLocalSize( RectTransform ).y ) );
					x.to.UseConstant( Vector3.zero );
				} );
			}
			// Both the default motion and the slide motion are kept, so showing and hiding plays
			// them together.
			visibilityMotions = new List< MotionComponent >( 2 ) {
				CreateDefaultVisibilityMotion()
			,	@_.Visibility
			};

			// The image effect component is ensured on the upgrade button but starts disabled.
			@_.Upgrade.GameObject.RequireComponent<uGUIMaterialImageEffect>( ( x ) => x.enabled = false );
			UICreationTools.SetupButtonWithColorBurn( @_.Move.GameObject );
			UICreationTools.SetupButtonWithColorBurn( @_.Money.GameObject );
			UICreationTools.SetupButtonWithColorBurn( @_.Coins.GameObject );
			UICreationTools.SetupButtonWithColorBurn( @_.Decorate.GameObject );
			UICreationTools.SetupButtonWithColorBurn( @_.Upgrade.GameObject );
			UICreationTools.SetupButtonWithColorBurn( @_.Contract.GameObject );
			UICreationTools.SetupButtonWithColorBurn( @_.Destroy.GameObject );
			UICreationTools.SetupButtonWithColorBurn( @_.PetShowCase.GameObject );
			// Contract and upgrade buttons get a blink motion; UpdateLayout and
			// ResolveAutomationBody later read or drive it through ColorMotion.
			UICreationTools.SetupColorBurnBlink( @_.Contract.ColorMotion, false );
			UICreationTools.SetupColorBurnBlink( @_.Upgrade.ColorMotion, false );


			uGUIEventListener.Get( @_.Move.GameObject).TrySubscribe(
				EventTriggerType.PointerClick,
				OnMoveClick );

			uGUIEventListener.Get( @_.Money.GameObject).TrySubscribe(
				EventTriggerType.PointerClick,
				OnMoneyClick );

			uGUIEventListener.Get( @_.Coins.GameObject).TrySubscribe(
				EventTriggerType.PointerClick,
				OnCoinsClick );

			uGUIEventListener.Get( @_.Decorate.GameObject).TrySubscribe(
				EventTriggerType.PointerClick,
				OnDecorateClick );

			uGUIEventListener.Get( @_.Upgrade.GameObject).TrySubscribe(
				EventTriggerType.PointerClick,
				OnLaunchUpgradeClick );

			uGUIEventListener.Get( @_.Collect.GameObject).TrySubscribe(
				EventTriggerType.PointerClick,
				OnCollectClick );

			uGUIEventListener.Get( contractButton ).TrySubscribe(
				EventTriggerType.PointerClick,
				OnLaunchContractClick );

			uGUIEventListener.Get( @_.Destroy.GameObject ).TrySubscribe(
				EventTriggerType.PointerClick,
				OnDestroyClick );

			uGUIEventListener.Get( @_.PetShowCase.GameObject).TrySubscribe(
				EventTriggerType.PointerClick,
				OnPetShowcaseClick );

			// Drags on the click-out area are forwarded to the selected building by
			// OnClickOutDrag.
			if ( clickout )
			{
				clickout.Drag += OnClickOutDrag;
			}

			if ( @_.Floors )
			{
				rectTransforms.Add( @_.Floors.transform as RectTransform );
			}
			UICreationTools.SetupButtonWithColorBurn( @_.FloorUp );
			UICreationTools.SetupButtonWithColorBurn( @_.FloorDown );
			// Floor buttons call the building cheats on whatever construction the data holds at
			// click time, not on the one shown when the window was set up.
			uGUIEventListener.Get( @_.FloorUp ).TrySubscribe(
				EventTriggerType.PointerClick, x => BuildingCheats.IncreaseFloor( Data.Construction ) );
			uGUIEventListener.Get( @_.FloorDown ).TrySubscribe(
				EventTriggerType.PointerClick, x => BuildingCheats.DecreaseFloor( Data.Construction ) );

			// Style cache for the upgrade button; UpdateLayout switches it between the disabled
			// and normal states.
			upgradeStyles = new StyleComponentCache( @_.Upgrade.GameObject );
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			
			// Opening this window closes the finder window.
			WindowService.FinderController.Close( true );
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();

			// Runs the light refresh at most once per accumulated second; for example 0.98 plus a
			// frame of 0.05 gives 1.03, which triggers a refresh and leaves 0.03 carried over.
			time += Time.deltaTime;
			if ( time > 1f ) 
			{
				UpdateDynamicLayout();
				UpdateDynamicValues();
			}
			time %= 1f;
		}

		protected override void OnRepaint()
		{
			base.OnRepaint();
			// UpdateLayout reads infoLayout.context, so the layout must be borrowed and
			// recalculated first and returned only after all four update calls.
			infoLayout = ConstructionInfoLayout.Lazy.Get();
			infoLayout.Construction = Data.Construction;
			infoLayout.Recalculate();

			UpdateLayout();
			UpdateDynamicLayout();
			RepositionLayout();
			UpdateDynamicValues();

			ConstructionInfoLayout.Lazy.Return( infoLayout );
			// Cleared so nothing outside this repaint keeps using a layout that has gone back to
			// the pool.
			infoLayout = null;
		}

		#region Updates
		protected override void OnClickOut( uGUIEventListener source )
		{
			SetActiveClickOutReceiver( false );
			// The selection is captured before the click-out is executed, so that a click which
			// picked another building can be detected and the window left open.
			UIBuildingControl selection = UIBuildingControl.Selection;
			ExecuteClickOut(source, false);
			// Only a left click that left the selection unchanged clears the selection and closes
			// the window.
			if ( !source.PointerData.IsLeftMouse() ) return;
			if ( selection != UIBuildingControl.Selection ) return;
			UIBuildingControl.SetSelection( null );

			this.Close(true);
		}

		protected void OnClickOutDrag( uGUIEventListener source )
		{
			// Does nothing when there is no source or no selected building.
			if ( !source || !UIBuildingControl.Selection ) return;
			uGUIEventListener.Translate( source, UIBuildingControl.Selection.uiEvents );
		}

		private void UpdateLayout()
		{
			PlayerBuilding construction = Data.Construction;
			if ( construction == null ) return;
			
			ConstructionInfoLayout.ContextButtons context = infoLayout.context;
			
			BuildingEntity building = construction.GetBuilding();
			BuildSettingsEntity settings = building.GetSettings();
			PlayerContract contract = construction.Contract;

			// detector-enabled
			bool hasConstructionContract = building.CanHaveContract() && !building.HasContractJobs();
			bool hasUpgrade = building.CanHaveUpgrade();

			// detector-disabled
			bool hasTorchContract = false;

			// conditional
			bool isReady = construction.HasReadyContract();
			bool hasContract = construction.HasContract();
			bool isConstructionContract = hasContract && contract.IsConstructionContract();

			bool hasMoneyContract = hasContract && !isConstructionContract;
			float contractMoney = hasMoneyContract ? BuildingCalc.GetContractMoney( building, contract.Level ) : 0f;

			bool hasUpgradesInitiated = construction.HasUpgrades();
			bool hasMaxFloors = construction.HasMaxFloors();
			bool canBeMoved = building.CanMove;
			bool hasNoActivity = construction.hasActivity == false;

			// Lists are cleared on every pass, and job and trade buttons are filled only while the
			// building has no contract, so a running contract leaves them with no entries.
			jobs.Clear();
			trades.Clear();
			if ( !hasContract)
			{
				building.GetContractJobs( jobs );
				building.GetTradeContracts( trades );
				UpdateJobsLayout();
				UpdateTradesLayout();
			}

			UpdateStorageData();
			UpdateStorageLayout();

			// A pet switches between the plain title and the title with content, and shows the
			// showcase button.
			bool hasPet = construction.Building.GetPet() != null;
			ButtonLinks titleLink = hasPet ? @_.Title : @_.TitleOnly;
			@_.TitleOnly.GameObject.Activate( !hasPet );
			@_.Title.GameObject.Activate( hasPet );
			@_.Content.Activate( hasPet );

			if (hasPet)
			{
				@_.PetShowCase.SetVisible( true );
				@_.PetShowCase.Label.SetText( GameLang.PET_SHOW_CASE_BUTTON );
			}


			// At maximum floors the upgrade button uses the disabled style while remaining
			// clickable.
			string upgradeState = hasMaxFloors ? ColorState.DISABLED : ColorState.NORMAL;
			upgradeStyles.SetState( upgradeState );

			// common
			titleLink.Value.SetText( ViewTools.construction.GetDisplayName( construction ) );



			if ( @_.Move.GameObject.Active() )
			{
				@_.Move.Value.SetText( TextService.ContextWindow.Move );
			}

			@_.Collect.Label.SetText( TextService.ContextWindow.Collect );
			// Collect shows the contract payout with grouped thousands, for example 12345.6 shows
			// as "$12,346"; it shows "$0" when the contract is a construction contract or there is
			// no contract.
			@_.Collect.Value.SetText( string.Format( "${0}", contractMoney.ToString( "N0" ) ) );


			if ( @_.Upgrade.GameObject.Active() )
			{
				bool isUnderConstruction = construction.IsUnderConstruction();
				// With a contract the upgrade button shows progress arrows and the time slider;
				// without one it shows the value, floor level and label.
				@_.Upgrade.Arrows.TrySetActive( hasContract );
				@_.Upgrade.Time.Slider.TrySetActive( hasContract );
				@_.Upgrade.Value.TrySetActive( !hasContract );
				@_.Upgrade.Level.GameObject.TrySetActive( !hasContract );
				@_.Upgrade.Label.TrySetActive( !hasContract );
				if ( hasContract )
				{
					if ( isUnderConstruction )
					{
						@_.Upgrade.Label.SetText( "Under Construction" );
					}
					else
					{
						@_.Upgrade.Label.SetText( TextService.ContextWindow.ConstructionComplete );
					}
				}
				else
				{
					@_.Upgrade.Label.SetText( TextService.ContextWindow.Upgrade );
					if ( @_.Upgrade.Level.Slider )
					{
						// Floor slider shows current floors against the maximum, with text such as
						// "3/5" for three of five floors.
						@_.Upgrade.Level.Slider.value = construction.Floors;
						@_.Upgrade.Level.Slider.minValue = Mathf.Min( 0, settings.MinFloors - 1 );
						@_.Upgrade.Level.Slider.maxValue = settings.MaxFloors;
					}
					@_.Upgrade.Level.ValueText.SetText( string.Format( "{0}/{1}", construction.Floors, settings.MaxFloors ) );
				}

				// Upgrade button blinks while the player has an unfinished quest task asking to
				// upgrade this specific building; otherwise the blink is stopped and rewound to
				// its start.
				TaskData intentTask = GameService.ActivePlayer.Quests.FindIntentTaskData( ( x ) =>
				{
					ConstructionObjective objective = x.TaskEntity.Objective as ConstructionObjective; 
					if ( objective == null ) return false;
					return objective.Action == ConstractionAction.Upgrade && objective.Entity.ID == construction.BuildingID;
				}, false );
				if ( intentTask != null && intentTask.IsComplete == false )
				{
					@_.Upgrade.ColorMotion.Continue();
				}
				else
				{
					@_.Upgrade.ColorMotion.Stop();
					@_.Upgrade.ColorMotion.AdvanceTo( 0f );
				}
			}

			// Instant-completion prices are written only for construction contracts; other states
			// keep whatever text the buttons already hold.
			if ( @_.Coins.GameObject.Active() )
			{
				@_.Coins.Label.SetText( TextService.ContextWindow.CompleteNow );
				if ( isConstructionContract )
				{
					@_.Coins.Value.SetText(
						string.Format( "${0}", BuildingCalc.GetFloorBoostCoinsPrice( building , contract.Player ).ToString("N0") ) );
				}
			}

			if ( @_.Money.GameObject.Active() )
			{
				@_.Money.Label.SetText( TextService.ContextWindow.CompleteNow );

				if ( isConstructionContract )
				{
					@_.Money.Value.SetText( 
						string.Format( "${0}", BuildingCalc.GetFloorBoostMoneyPrice( building, contract.Player ).ToString("N0") ) );
				}
			}
		}

		private void UpdateDynamicValues()
		{
			PlayerBuilding construction = Data.Construction;
			// Nothing to refresh while no construction is assigned.
			if ( construction == null ) return;
			BuildingEntity building = construction.GetBuilding();
			BuildSettingsEntity settings = building.GetSettings();

			// Contract time and price change every second, so they are refreshed here and not only
			// on repaint.
			PlayerContract contract = construction != null ? construction.Contract : null;
			if ( contract != null )
			{
				float duration = contract.TimeLeft;
				string timeText = TextService.Formatters.GetTime( ( int )duration );

				if ( @_.Upgrade.GameObject.Active() )
				{
					float oldDuration = contract.GetContractDuration();
					// Progress is the fraction of time used; for example a 600-second contract
					// with 150 seconds left gives 1 - 150/600 = 0.75.
					float t = 1f - ( duration / oldDuration );
					if ( @_.Upgrade.Time.Slider )
					{
						@_.Upgrade.Time.Slider.value = t;
					}
					@_.Upgrade.Time.ValueText.SetText( timeText );
				}

				if ( @_.Coins.GameObject.Active() )
				{
					// Coin price is formatted with no decimals and no currency sign, unlike the
					// "$" text written in UpdateLayout.
					@_.Coins.Value.SetText( contract.GetCoinsPriceToForce().ToString( "0" ) );
				}
			}
		}

		private void UpdateDynamicLayout()
		{
			PlayerBuilding construction = Data.Construction;
			// A missing construction counts as not ready.
			bool isReady = construction != null && construction.HasReadyContract(); 
			// Property.Set records the new state in wasContractReady; when it reports true,
			// SetDirty is called so the next repaint redoes the full layout.
			if ( Property.Set( ref wasContractReady, isReady ) )
			{
				SetDirty();
			}
		}

		#region Jobs
		/// <summary>
		/// Each job, trade and storage view gets the window as owner and joins the rect list.
		/// </summary>
		private void InitJobView( uGUIJobContextButton view )
		{
			view.window = this;
			jobViews.Add( view );
			rectTransforms.Add( view.TryRectTransform() );
		}

		private void UpdateJobsLayout()
		{
			// The prefab's first view acts as a template; with no template the pool cannot grow
			// and nothing is bound.
			if ( jobViews.size < 1 ) return;

			// Pool grows by cloning the template until it matches the job count; views are never
			// removed here, so the pool keeps the largest count it has reached.
			while( jobViews.size < jobs.size )
			{
				InitJobView( jobViews.array[ 0 ].CloneAsIs() );
			}

			for( int i = 0; i < jobViews.size; ++i )
			{
				uGUIJobContextButton view = jobViews.array[ i ];
				view.Job = jobs.Get( i );
				view.SetDirty();
			}
		}
		#endregion

		#region Trades
		private void InitTradeView( uGUITradeContextButton view )
		{
			view.window = this;
			tradeViews.Add( view );
			rectTransforms.Add( view.TryRectTransform() );
		}

		private void UpdateTradesLayout()
		{
			// Same template-and-grow pooling as the job views, binding items to Sale.
			if ( tradeViews.size < 1 ) return;

			while( tradeViews.size < trades.size )
			{
				InitTradeView( tradeViews.array[ 0 ].CloneAsIs() );
			}

			for( int i = 0; i < tradeViews.size; ++i )
			{
				uGUITradeContextButton view = tradeViews.array[ i ];
				view.Sale = trades.Get( i );
			}
		}
		#endregion

		#region Storage
		private void InitStorageView( uGUIStorageContextButton view )
		{
			view.window = this;
			storageViews.Add(view);
			rectTransforms.Add(view.TryRectTransform());
		}
		private void UpdateStorageLayout()
		{
			if (storageViews.size < 1) return;

			while( storageViews.size < storages.size )
			{
				InitStorageView( storageViews.array[ 0 ].CloneAsIs() );
			}

			for(int i = 0; i < storageViews.size; ++i)
			{
				uGUIStorageContextButton view = storageViews.array[i];
				view.Destination = storages.Get(i);
				view.SetDirty();
			}
		}

		/// <summary>
		/// Fills storage targets only for the capitol building and only from storages whose type is
		/// 1 or 2.
		/// </summary>
		private void UpdateStorageData()
		{
			storages.Clear();

			BuildingEntity building = Data.BaseConstruction;
			if ( !building.IsCapitol ) return;

			Player player = GameService.ActivePlayer;
			if ( player == null ) return;

			for( int i = 0, n = player.Inventory.storages.size; i < n; ++i )
			{
				PlayerStorage storage = player.Inventory.storages.array[ i ];
				
				switch( storage.type )
				{
					case 1:
					case 2:
						storages.Add( storage );
						break;
				}
			}
		}
		#endregion

		private void RepositionLayout()
		{
			@_.ContentLayout.TryRebuild();
		}
		#endregion

		#region Callbacks
		/// <summary>
		/// Window hides first, then move mode begins for the construction.
		/// </summary>
		private void OnMoveClick( uGUIEventListener source )
		{	
		    AnimateVisibility(false);
			Tools.MoveConstruction( Data.Construction );
		}
		
		private void OnLaunchContractClick( uGUIEventListener source )
		{
			PlayerBuilding playerBuilding = Data.Construction;
			// Launch stops early when the plant tool takes over or the building carries the
			// trading canoe tag.
			if ( FieldToolManager.RequirePlantTool( playerBuilding ) )
			{
				return;
			}

			if ( playerBuilding.Building.HasTag( GameTags.TRADING_CANOE ) )
			{
				return;
			}

			// Contracts are created at the construction's maximum contract level; creation,
			// permission or launch failure (a negative result) leaves the window unchanged.
			PlayerContract contract = Tools.CreateContract( Data.Construction, Data.Construction.ContractMaxLevel );
			if ( contract == null ) return;
			if ( !Tools.CanLaunchContract( contract ) ) return;
			if ( Tools.LaunchContract( Data.Construction, contract ) < 0 ) return;

			contractButton.SetDirty();
			SetDirty();

			// Contract window is refreshed as well, but only when it is a construction context
			// controller.
			uGUIConstructionContextController constructionController = WindowService.ContractWindow as uGUIConstructionContextController;
			if ( constructionController )
			{
				constructionController.SetDirty();
			}

			Freeze();
		}

		/// <summary>
		/// Starts a sale contract for one item, using the average count and price from the item's
		/// sale config as a single sale entry; it does nothing when the building has contract jobs.
		/// </summary>
		public void LaunchExportContract( ItemEntity item )
		{
			SaleEntity sale = item.SaleConfig;

			PlayerBuilding playerBuilding = Data.Construction;
			if ( playerBuilding.Building.HasContractJobs() )
			{
				return;
			}

			PlayerSaleEntry entry = new PlayerSaleEntry()
			{
				count = sale.AvgCount(),
				price = sale.AvgPrice()
			};
			entry.SetItem( item );
			PlayerSale playerSale = new PlayerSale() {
				entries = new DynamicArray< PlayerSaleEntry >() { entry },
			};

			PlayerContract contract = Tools.CreateContract( Data.Construction, playerSale );
			if ( contract == null ) return;
			if ( Tools.LaunchContract( Data.Construction, contract ) < 0 ) return;

			contractButton.SetDirty();
			SetDirty();

			uGUIConstructionContextController constructionController = WindowService.ContractWindow as uGUIConstructionContextController;
			if ( constructionController )
			{
				constructionController.SetDirty();
			}
			Freeze();
		}

		private void OnCollectClick( uGUIEventListener source )
		{
		    Tools.CollectMoney( Data.Construction );
			SetDirty();
		}

		private void OnLaunchUpgradeClick( uGUIEventListener source )
		{
			PlayerBuilding player = Data.Construction;
			PlayerContract contract = player.Contract;

			// Completed construction contract means this click triggers Help on the building's
			// control instead of starting a new upgrade.
			bool isContractReady = 
				contract != null && 
				contract.IsConstructionContract() && 
				contract.IsComplete();

			if ( isContractReady )
			{
				UIBuildingControl control = UIBuildingControl.ByEntity( player );
				control.Help();
				AnimateVisibility( false );
			}
			else 
			{
				if ( !Tools.CanLaunchUpgrade( Data.Construction ) ) return;
				if ( Tools.LaunchUpgrade( Data.Construction ) < 0 ) return;
				
				AnimateVisibility( false );
				Repaint();
			}
		}

		private void OnMoneyClick( uGUIEventListener source )
		{
			// Money completion is ignored while the contract button is active.
			if ( contractButton.GetActive() ) return;

		    if ( Tools.BoostConstruction( Data.Construction, CurrencyType.Money ) < 0 ) return;
			AnimateVisibility(false);
		}

		private void OnCoinsClick( uGUIEventListener source )
		{
			// Clicks are ignored while the window is animating in or out.
			if ( IsVisibilityTransition ) return;

			// With the contract button active, coins speed up the contract; on failure the window
			// closes, otherwise it repaints and stays open.
			if ( contractButton.GetActive() )
			{
				if ( Tools.BoostContract( Data.Construction ) < 0 )
				{
					this.Close( true );
				}
				else
				{
					Repaint();
				}
				return;
			}

		    // Otherwise coins complete the construction, closing the window on failure and hiding
		    // it on success.
		    if ( Tools.BoostConstruction( Data.Construction, CurrencyType.Coins ) < 0 )
			{
				this.Close(true);
				return;
			}
			AnimateVisibility( false );
		}

		private void OnDecorateClick( uGUIEventListener source )
		{	
		    Tools.DecorateConstruction( Data.Construction );
		}

		private void OnDestroyClick( uGUIEventListener source )
		{
			this.AnimateVisibility(false);
		    Tools.DestroyConstruction( Data.Construction );
		}
		
		private void OnPetShowcaseClick( uGUIEventListener source )
		{	
			ShowcaseManager.Mono.SetActive( true );
			// Showcase is turned on and turned off again after the next screen click.
			AITools.ClickedOnScreen().Done( () => ShowcaseManager.Mono.SetActive( false ) ); 
			this.AnimateVisibility(false);
		    FocusObject.DefaultScope.Blur( true );	// clean up scene hover-effects
		}
		#endregion
		#region Visibility
		protected override IUnitAction ResolveAutomationBody( IAutomationActor actor )
		{
			// For the Accurate policy, automation clicks the contract button only while its blink
			// is playing; otherwise it blurs UI focus and reports success. Other policies fall
			// back to the base behaviour.
			KnownPolicy policy = actor.GetKnownPolicy();
			switch( policy.type )
			{
				case KnownPolicy.Type.Accurate:
					if ( @_.Contract.ColorMotion.IsPlaying )
					{
						return windowUnit.concreteButtonClick.UseButton( @_.Contract.GameObject );
					}
					FocusService.Mono.UI.Blur( true );
					return UnitAction.Success;
			}
			return base.ResolveAutomationBody( actor );
		}
		#endregion
		/// <summary>
		/// Empty override, so enabling this window does not run the base focus processing.
		/// </summary>
		protected override void ProcessFocusOnEnable() {}
	}
}
