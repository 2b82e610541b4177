/*
 * Displays the level-up window: the new level, the items unlocked at it and the rewards granted
 * for it. Child elements are looked up by name through Links after initialization. Each item view
 * is configured when its data group registers it. The continue button raises onComplete, which
 * LevelupUI handles by closing the window. In the tutorial the view makes the button blink and
 * points a shared tutorial finger at it. ReleaseResources hands the finger back only if this view
 * still owns it.
 */
namespace Brineria.Game.UI.uGUI.Windows.Levelup
{
	using Brineria.Game.UI.uGUI.Elements;
	using UnityEngine;
	using Brineria.UI;
	using Brineria.MVCS;
	using System.Collections.Generic;
	using BRARIMEX.Utility;
	using BRARIMEX;
	using Brineria.UI.uGUI; 
	using Brineria.Game.UI.Symbols;
	using Brineria.Game.UI.uGUI.Controllers;
	using Assets.Project.Game.UI.uGUI.Elements;
	
	public class LevelupUIView : View, IStaticRenderer
	{
		/// <summary>
		/// Filled by UILinks.InitLinks in OnInitialize, so its properties can only be used after
		/// initialization.
		/// </summary>
		public Links _ = new Links();
		public readonly Signal onComplete = new Signal();

		public class Links : UILinksStore
		{
			public IUIText TitileText => RequireCacheByObject<IUIText>("titile-text", UIFactory.GetTextFunc);
			public IUIText TitileReachedText => RequireCacheByObject<IUIText>("titile-reached-text", UIFactory.GetTextFunc);
			public IUIText LevelText => RequireCacheByObject<IUIText>("level-text", UIFactory.GetTextFunc);
			public UnlockedItemDataGroup UnlockedItemsDynamicDataGroup => RequireComponentByObject<UnlockedItemDataGroup>("unlocked-items-dynamic-data-group");
			public GameEntityCountConstDataGroup RewardsDataGroup => RequireComponentByObject<GameEntityCountConstDataGroup>("storage-items");
			public IUIText ItemUnlockedText => RequireCacheByObject<IUIText>("item-unlocked-text", UIFactory.GetTextFunc);
			public AnimatedButton TapToContinueButton => RequireLinks<AnimatedButton>("tap-to-continue-button"); 
			public AutoscrollElement Autoscroll => RequireView<AutoscrollElement>("items-scroll");
		}

		protected uGUITutorialFinger finger;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			UILinks.InitLinks(_, gameObject);
			// Runs for each item view the group registers: unlocked items show their value as a
			// plus-prefixed number, with cropCount turned on.
			_.UnlockedItemsDynamicDataGroup.RegisterItemViewHandler += item =>
			{
				item.cropCount = true;
				item.valueFormat = ValueFormat.PlusNumber;
			};
			
			// Reward views also get a plus-prefixed value, and their hint options are set here
			// with zero wait time.
			_.RewardsDataGroup.RegisterItemViewHandler += item =>
			{
				item.valueFormat = ValueFormat.PlusNumber;
				HintManager.Mono.UpdateOptions(item, new HintOptions()
				{
					yRelativeOffset = 0.0f,
					xRelativeOffset = -1.0f,
					waitTime = 0.0f  
				});
			};
			_.TapToContinueButton.SubscribeClick(onComplete.Dispatch);
		}

		public void RenderStatic()
		{
			_.TitileText.SetText(TextService.Levelup.Title);
			_.ItemUnlockedText.SetText(TextService.Levelup.ItemUnlockedText);
			_.TapToContinueButton.Label.SetText(TextService.Levelup.TapToContinue);
		}

		/// <summary>
		/// Replaces both lists on every call. The level also feeds the text of the reached-level
		/// description.
		/// </summary>
		public void SetupLevelData(
			int level,
			IList<LevelupNewItemEntity> newItems,
			IList<GameEntityCount> rewards)
		{
			_.LevelText.SetText(level.ToString());
			_.UnlockedItemsDynamicDataGroup.SetData(newItems);
			_.Autoscroll.Reset();
			_.TitileReachedText.SetText(TextService.Levelup.Description(level));
			_.RewardsDataGroup.SetData(rewards);
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();
			// The item views release their own resources because base.ReleaseResources is not
			// shown to do it for them.
			foreach(var view in _.UnlockedItemsDynamicDataGroup.itemViews)
			{
				view.ReleaseResources();
			}
			_.TapToContinueButton.SetBlinking(false);
			
			// The finger is shared. If another owner has claimed it since SetTutorialAssist, this
			// view leaves it open and keeps its reference.
			if(finger == null || !this.Equals(finger.owner)) return;
			finger.owner = null;
			finger.Close();
			finger = null;
		}

		public void SetTutorialAssist()
		{
			_.TapToContinueButton.SetBlinking(true);
			// A finger kept from an earlier call is reused. Without a finger from uGUIRegistry
			// only the blinking is applied.
			if (!finger) finger = uGUIRegistry.Get<uGUITutorialFinger>();
			if (finger == null) return;

			// The anchor wraps a lambda, so the button's screen-rect centre is computed each time
			// the value is read rather than once here.
			var newAnchor = new FunctionValue<Vector2>(() =>
				_.TapToContinueButton.GameObject.RectTransform().GetScreenRect().center);

			// Taking ownership lets ReleaseResources tell whether this view is still the one that
			// may close the finger.
			finger.owner = this;
			finger.SetFinger(FingerType.Pulse);
			finger.SetPosition(newAnchor);
			finger.Open();
		}
	}

	public class UnlockedItemDataGroup : Brineria.Game.UI.uGUI.UIComponents.DataGroup<GameEntityCountItemView, 
		LevelupNewItemEntity> { }

	/// <summary>
	/// Renders one LevelupNewItemEntity: its entity count, plus a "new" mark and a rare background
	/// when isNew is true, or a normal background when it is false.
	/// </summary>
	public class GameEntityCountItemView  : Brineria.Game.UI.uGUI.Elements.EntityCountItemRendererBase<LevelupNewItemEntity>
	{   
		protected ButtonLinks NewMark => @_.RequireLinks<ButtonLinks>("new-mark");
		
		public override void SetData(LevelupNewItemEntity data)
		{
			// item and entity are assigned before base.SetData runs.
			item = data.item;
			entity = item.entity;
			base.SetData(data);

			NewMark.SetVisible(data.isNew);
			UnityTools.Activate(_.RareBack, data.isNew);
			UnityTools.Activate(_.NormalBack, !data.isNew);
			NewMark.Label.SetText(TextService.Levelup.NewItem);
		}
	}
}
