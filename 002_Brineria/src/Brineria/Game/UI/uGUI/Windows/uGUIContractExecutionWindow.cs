/*
 * Window for a building's contract that shows the building name, the outcome icon, a progress bar
 * with time left and a projected money value. It shows a Speed Up button while the contract is
 * working and a Collect button when it is ready. OnRepaint sets the parts that change with state,
 * and LateUpdate, unless frozen, refreshes progress, runs the collect close delay and advances the
 * complete-now timeline. While that timeline plays, it drives the progress bar in place of the
 * live values.
 */
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data.Runtime;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using CityBuilder.Buildings.Data;
using Brineria;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game.UI.Data;
using Brineria.ResourceSystem;
using Brineria.Motion;
using Brineria.Game.UI.Symbols;

namespace Brineria.Game.UI.uGUI.Windows
{
	public class uGUIContractExecutionWindow
		: uGUIWindow
	{
		public readonly Linker _ = new Linker();

		protected float? closeDelay;
		protected readonly Reference iconRef;

		protected int contractDuration;
		protected ContractState prevContractState;
		protected Timeline completeNowTime;

		public new class Linker : BottomProgressLinker
		{
			public override AnimatedButton DefaultObject { get { return RequireLinks<AnimatedButton>( "OBJECT_INCOME" ); } }

			public override void Initialize()
			{
				base.Initialize();
				CompleteNow.RequireImageEffect = true;
			}
		}

		public ConstructionContextData Data { get { return GetLazyViewDataAs< ConstructionContextData >(); } }

		protected uGUIContractExecutionWindow()
		{
			// Applies each loaded sprite as the override sprite of the default object's icon;
			// OnRepaint feeds it through GameResources.NextSprite.
			iconRef = Reference.Create( x => _.DefaultObject.Icon.SetOverrideSprite( x.AsSprite() ) );
		}

		[Obsolete]
		public IEnumerator PlayCompleteNowAnimation()
		{
			if( completeNowTime.IsPlaying )
				return null;
			
			var construction = Data.Construction;
			var contract = construction != null ? construction.Contract : null;
			int timeLeft = contract != null ? contract.TimeLeft : 0;
			int contractDuration = contract != null ? contract.GetContractDuration() : 0;
			// Starts the timeline at the fraction of the contract still left: 30 of 120 seconds
			// left gives 0.25.
			this.completeNowTime.Normalized = (float)timeLeft / contractDuration;
			this.completeNowTime.ContinueOrPlay();
			return this.completeNowTime.WaitComplete();
		}

		protected override MotionComponent CreateDefaultVisibilityMotion()
		{
			var c = base.CreateDefaultVisibilityMotion();
			c.Playback.Options.Duration( 0.5f );
			return c;
		}

		protected override void InitializeVisibilityMotion()
		{
			base.InitializeVisibilityMotion();

			var mover = gameObject.RequireComponent<TransformMoveMotion>( x =>
				{
					x.Playback.Options.Duration( 0.5f );
					x.Playback.Ease.UseBackEase( 0.3f, EasingMode.EaseOut );

					// Slides in from below, starting the window's own height plus 20 units under
					// its resting position.
					x.from.UseConstant( new Vector3( 0, -20 - RectTransform.GetLocalSize().y, 0 ) );
					x.to.UseConstant( Vector3.zero );
				} );
			visibilityMotions.Add( mover );
		}

		protected override void OnInitialize()
		{
			this.InitLinks( _ );

			base.OnInitialize();

			UICreationTools.SetupColorBurnBlink( _.CompleteNow.ColorMotion, false );
			(_.ZoneUI as UnityEngine.Component).TryTransform().AttachTo( transform );
			// Two-second timeline started by PlayCompleteNowAnimation and stopped in OnDisable.
			this.completeNowTime = new Timeline()
			{
				Duration = 2f
			};

			// Pointer down may arm the close delay; the click clears it and then either collects
			// or returns when a harvest tool is required.
			_.Ready.Events.TrySubscribe( EventTriggerType.PointerDown, OnCollectDown );
			_.Ready.Events.TrySubscribe( EventTriggerType.PointerClick, OnCollectClick );
			_.CompleteNow.Events.TrySubscribe( EventTriggerType.PointerClick, OnCompleteNowClick );
		}

		protected override void OnRepaint()
		{
			base.OnRepaint();

			var construction = Data.Construction;
			var building = construction.GetBuilding();
			var contract = construction != null ? construction.Contract : null;
			var state = contract != null ? contract.ViewState : ContractState.None;

			var buildingName = building != null ? building.Name : string.Empty;
			var outcome = contract != null ? contract.GetOutcomeView() : GameEntity.Void;

			_.Ready.GameObject.Activate( state == ContractState.Ready );
			_.CompleteNow.GameObject.Activate( state == ContractState.Working );

			_.Title.SetText( Lang.GetText( buildingName ) );
			GameResources.NextSprite( iconRef, outcome.AsObject() as IHaveIcon );

			switch( state )
			{
			case ContractState.Working:
				_.CompleteNow.Label.SetText( "Speed Up!" );
				if( contract != null )
					_.CompleteNow.Value.SetText( contract.GetCoinsPriceToForce().ToString( "N0" ) );
				break;

			case ContractState.Ready:
				_.Ready.Label.SetText( TextService.ContextWindow.Collect );
				break;
			}

			UpdateDynamicValues();
		}

		void UpdateDynamicValues()
		{
			var construction = Data.Construction;
			var building = construction.GetBuilding();
			var contract = construction != null ? construction.Contract : null;
			var state = contract != null ? contract.ViewState : ContractState.None;

			// The shown value scales money income by progress: 200 income at 0.5 progress shows
			// +100.
			int income = contract != null ? contract.GetCompleteIncome( CurrencyType.Money ) : 0;
			var progress = contract != null ? contract.GetProgress() : 0;
			var intValue = (float)income * progress;

			contractDuration = contract != null ? contract.GetContractDuration() : 0;

			// When Property.Set reports a changed state, SetDirty lets OnRepaint switch which
			// button is active.
			if( Property.Set( ref prevContractState, state ) )
				SetDirty();

			// While the complete-now timeline plays, LateUpdate sets the progress bar itself, so
			// this refresh is skipped and the blink stops.
			if( !this.completeNowTime.IsPlaying )
			{
				int timeLeft = contract != null ? (int)contract.view.ViewTimeLeft().TotalSeconds : 0;

				switch( state )
				{
				case ContractState.None:
					_.Progress.Slider.SetValue( 0 );
					_.Progress.ValueText.SetText( null );
					break;

				case ContractState.Pending:
				case ContractState.Working:
					bool canCompleteNow = CanCompleteNow();
					_.CompleteNow.Style.SetState( canCompleteNow ? ColorState.NORMAL : ColorState.DISABLED );
					_.Progress.ValueText.SetText( TextService.Formatters.GetTime (timeLeft) );
					_.Progress.Slider.SetValue (progress);
					if (canCompleteNow) {
						_.CompleteNow.ColorMotion.Continue();
					} else {
						_.CompleteNow.ColorMotion.Stop();
					}

					break;

				case ContractState.Ready:
					_.Progress.Slider.SetValue( 1 );
					_.Progress.ValueText.SetText (TextService.Common.Complete);
					_.CompleteNow.ColorMotion.Stop();

					// A contract finished by boosting collects its money automatically, freezes
					// this window and closes the contract window once its view shows it ready.
					if( contract != null && contract.FinishedByBoosting && contract.view.IsReadyView && contract.FinishedByBoosting )
					{
						UIBuildingControl.ByEntity( construction ).CollectMoney( false );
						Freeze();
						WindowService.ContractWindow.Close();
					}
					break;
				}

				_.DefaultObject.Value.SetText( string.Format( "+{0:N0}", intValue ) );
			}
			else
			{
				_.CompleteNow.ColorMotion.Stop();
			}
		}

		void UpdateCloseDelay()
		{
			if( !closeDelay.HasValue )
				return;
			
			// Counts down the 0.2 s armed by OnCollectDown; when it runs out, the window freezes
			// and UI focus is blurred.
			closeDelay -= Time.deltaTime;
			if( closeDelay > 0 )
				return;
			
			closeDelay = null;
			Freeze();
			FocusService.Mono.UI.Blur( false );
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			this.completeNowTime.Stop();
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			if( Frozen )
				return;
			
			UpdateDynamicValues();
			UpdateCloseDelay();

			if( completeNowTime.Advance( Time.deltaTime ) )
			{
				// Applies a squared ease-out and turns the remaining fraction into seconds:
				// progress 0.75 on a 120 s contract shows 30 s left.
				float progress = EaseLibrary.Power( completeNowTime, 2, EasingMode.EaseOut );
				int timeLeft = (int)((1 - progress) * contractDuration);
				_.Progress.Slider.SetNormalized( progress );
				_.Progress.ValueText.SetText( TextService.Formatters.GetTime( timeLeft ) );
			}
		}

		/// <summary>
		/// Speeding up is refused only when the placed building is found and has its interactions
		/// blocked.
		/// </summary>
		protected bool CanCompleteNow()
		{
			PlayerBuilding construction = Data.Construction;
			IPlacingBuilding building = BuildService.FindObject( construction );
			if( building != null && building.InteractionsBlocked )
				return false;
			
			return true;
		}

		protected void OnCompleteNowClick( uGUIEventListener source )
		{
			if( !CanCompleteNow() )
				return;
			
			// Clicks during the show or hide transition are ignored.
			if( IsVisibilityTransition )
				return;
			
			ContractService.BoostContract( Data.Construction );
		}

		protected void OnCollectDown( uGUIEventListener source )
		{
			if( !FieldToolManager.RequireHarversTool( Data.Construction ) )
				return;
			
			closeDelay = 0.2f;
		}

		protected void OnCollectClick( uGUIEventListener source )
		{
			closeDelay = null;
			if( FieldToolManager.RequireHarversTool( Data.Construction ) )
				return;
			
			// Freezing before closing stops LateUpdate from refreshing the window while it closes.
			ContextWindow.Mono.CollectMoney( Data.Construction );
			Freeze();
			this.Close( true );
		}
	}
}
