/*
 * Renders one island tile on the world map. SetData tints the background grey for locked islands
 * and finds the visit-island quest task for that city, searching completed quests and tasks too.
 * Each frame while it has data and is active, the tile keeps its blink motion running only while
 * that task exists and is unfinished. Clicks forward the tile's data through onMapPartClicked.
 */
using System;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Motion;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.WorldMap.Elements
{
	public class MapPartView
		: ItemRenderer<MapPartData>
	{
		public static readonly Color LockedColorTint = new Color( 0.7490196f, 0.7490196f, 0.7490196f, 1f );
		public static readonly Color NormalColorTint = new Color( 1, 1, 1, 1 );

		public readonly Links _ = new Links();
		public TaskData visitIslandTask;

		public Action<MapPartData> onMapPartClicked;

		protected override void OnInitialize()
		{
			base.OnInitialize();

			this.InitLinks( _ );

			EventListener.AddEvent( EventTriggerType.PointerClick, source => 
				{
					// onMapPartClicked is invoked without a null check, so the owner must assign
					// it before the tile can be clicked.
					onMapPartClicked( Data );
				});
		}

		public override void SetData( MapPartData data )
		{
			base.SetData( data );
			_.Back.color = data.isAvailable ? NormalColorTint : LockedColorTint;

			visitIslandTask = GameService.ActivePlayer
				.Quests
				.FindIntentTaskData( it => 
				{
					var ct = it.TaskEntity.Objective as CityObjective;
					if( ct != null && ct.Action == CityAction.VisitIsland )
					{
						if( ct.Entity.ID == data.city.ID )
							return true;
					}
					return false;
				}, lookInCompleteQuests: true, lookInCompleteTasks: true );
		}

		protected void LateUpdate()
		{
			if( Data == null )
				return;
			
			if( !isActiveAndEnabled )
				return;
			
			UpdateDynamicValues();
		}

		private void UpdateDynamicValues()
		{
			if( visitIslandTask != null && !visitIslandTask.IsComplete )
				_.ColorMotion.Continue();
			else
			{
				_.ColorMotion.Stop();
				// Rewinding to zero after stopping leaves the tile at the motion's starting state
				// rather than frozen mid-blink.
				_.ColorMotion.AdvanceTo( 0.0f );
			}
		}

		public class Links : AnimatedButton
		{
			public Image Back
			{
				get { return this.GetComponentByObject<Image>( "back" ); }
			}

			public override void Initialize()
			{
				base.Initialize();

				RequireColorBurn = true;
				RequireColorBlink = true;
				RequireImageEffect = true;
			}
		}
	}
}
