/*
 * Displays the Kakamora rewards window: the won reward, a coconut chest model that plays its open
 * animation and Kakamora character models in 3D slots. The open buttons emit COLLECT or
 * COLLECT_YET_ANOTHER through the Dispatcher, and the close button calls NotifyClose.
 * SetStartState ignores new calls while an earlier one waits out its 0.1 s delay.
 * ShowSpendTokenAnimation sets isAnimated, which blocks both open commands for the 0.7 s token
 * flight.
 */
namespace Project.Game.UI.uGUI.Windows.Kakamora
{
	using UnityEngine;
	using Brineria;
	using Brineria.UI; 
	using Brineria.Game.UI; 
	using Brineria.Game.UI.Symbols;
	using BRARIMEX;
	using Brineria.Game;
	using Brineria.Game.UI.uGUI.Elements; 
	using UnityEngine.UI;
	using Promises;
	using Brineria.ResourceSystem;
	using BRARIMEX.Utility;
	using BRARIMEX.Collections;
	using Brineria.Game.UI.uGUI.Windows.Chests.Open;
	using Brineria.MVCS;
	using Project.Game.UI.uGUI.Controllers;

	public class KakamoraRewardsWindowView : View<KakamoraRewardsWindowView.Links>, IStaticRenderer
	{
		/// <summary>
		/// True only between the start of ShowSpendTokenAnimation and its 0.7 s delay ending. While
		/// it is true, both open commands refuse to execute.
		/// </summary>
		protected bool isAnimated;
		/// <summary>
		/// Set while SetStartState waits for its 0.1 s delay, so overlapping calls return at once.
		/// </summary>
		protected bool isLocked;
		protected OpenChestView.ChestLinker chestLinks;
		/// <summary>
		/// Character instances created by InstantiateCacamora. ShowHappyAnimation animates them,
		/// and ReleaseResources clears the list.
		/// </summary>
		protected readonly DynamicArray<GameObject> kakamoras = new DynamicArray<GameObject>();
		public readonly Signal onOpenAnimationComplete = new Signal();

		public class Links : UILinksStore
		{
			public AnimatedButton XBtn => RequireLinks<AnimatedButton>("x-btn");
			public ButtonLinks Tokens => RequireLinks<ButtonLinks>("tokens");
			public IUIText TitleTxt => RequireCacheByObject<IUIText>("title-txt", UIFactory.GetTextFunc);
			public IUIText SubtitleTxt => RequireCacheByObject<IUIText>("subtitle-txt", UIFactory.GetTextFunc);
			public RectView3D Kakamkora0 => GetComponentByObject<RectView3D>("kakamora0");
			public RectView3D Kakamkora1 => GetComponentByObject<RectView3D>("kakamora1");
			public RectView3D Kakamkora2 => GetComponentByObject<RectView3D>("kakamora2");
			public RectView3D Kakamkora3 => GetComponentByObject<RectView3D>("kakamora3");
			public RectView3D CoconatView => GetComponentByObject<RectView3D>("coconat-view");
			public GameEntityTransferItemView Reward => RequireView<GameEntityTransferItemView>("reward");
			public AnimatedButton OpenCoconatButton => RequireLinks<AnimatedButtonWithEffect>("open-coconat-button");
			public AnimatedButton OpenAnotherButton => RequireLinks<AnimatedButtonWithEffect>("open-another-button");
			public Brineria.UI.uGUI.uGUIElement OpenedState => this["opened-state"].RequireComponent<Brineria.UI.uGUI.uGUIElement>();
		}

		public void SetStartState(GameEntityTransfer reward, bool isRareItem, int itemsLasts)
		{
			if (isLocked) return;
			isLocked = true;
			// All setup runs only after the delay. isLocked is cleared before any view work, so a
			// later call can start a new setup.
			PromiseHelpers.Delay(0.1f).Done(() =>
			{
				isLocked = false;
				var subtitle = isRareItem
					? TextService.KakamoraRewardsWindow.RareSubtitle(itemsLasts)
					: TextService.KakamoraRewardsWindow.Description;

				_.TitleTxt.SetText(reward.item.entity.Localize());
				_.SubtitleTxt.SetText(subtitle);
				_.OpenedState.SetVisible(false);
				_.Reward.SetVisible(true);
				_.Reward.SetData(reward);
		
				var assetURI = AssetUri.Parse("UI/chests/coconut-chest");
				_.CoconatView.NextAsset(assetURI, CoconatModelLoaded);

				// Only slots 0 and 2 receive models here, each with its own Y rotation in degrees.
				// ReleaseResources cleans all four slots.
				InstantiateCacamora("BaseModels/Main_characters/kakamora/kakamora_model_UI_01", _.Kakamkora0, 180);
				InstantiateCacamora("BaseModels/Main_characters/kakamora/kakamora_model_UI_03", _.Kakamkora2, 240);

				// Called after both instantiations, so the new models are in kakamoras when the
				// animations start.
				ShowHappyAnimation();
				// Dispatches onOpenAnimationComplete and shows the opened state after a further
				// 0.7 s.
				PromiseHelpers.Delay(0.7f).Done(() =>
				{
					onOpenAnimationComplete.Dispatch();
					_.OpenedState.SetVisible(true);
				});
			});
		}

		/// <summary>
		/// Load callback for the coconut asset. Without a game object it clears the slot. Otherwise
		/// it instantiates a copy, binds it through ChestLinker and plays the chest's "open"
		/// animator state.
		/// </summary>
		void CoconatModelLoaded(UnityEngine.Object target, IResourceInfo resource)
		{
			var view3D = target as RectView3D;
			if (view3D == null) return;

			var resultObject = resource.AsGameObject();
			if (resultObject == null)
			{
				view3D.SetNextView(null);
				return;
			}
			
			var model = UnityEngine.Object.Instantiate(resultObject);
			chestLinks = new OpenChestView.ChestLinker();
			UILinks.InitLinks(chestLinks, model);
			
			view3D.SetNextView(model);
			view3D.Resize();
			view3D.SetDirty();
			
			chestLinks.Animator.Play("open");
		}

		void InstantiateCacamora(string kakamoraInstancePath, RectView3D view3D, float rotaion)
		{
			// Loads the prefab from Resources, places a clone in the slot and turns the clone
			// around Y by the given angle before resizing the view.
			var prefab = Resources.Load<GameObject>(kakamoraInstancePath);
			var target = UnityTools.Clone(prefab);
			view3D.SetNextView(target);
			target.transform.localEulerAngles = new Vector3(0, rotaion, 0);
			view3D.Resize();
			view3D.SetDirty();
			kakamoras.Add(target);
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();
			_.Reward.ReleaseResources();
			_.Reward.SetVisible(false);
			// The asset is switched to AssetUri.Empty before the view is cleaned.
			_.CoconatView.NextAsset(AssetUri.Empty);
			_.CoconatView.CleanView();
			kakamoras.Clear();
			_.Kakamkora0.CleanView();
			_.Kakamkora1.CleanView();
			_.Kakamkora2.CleanView();
			_.Kakamkora3.CleanView();
		}

		public void UpdateTockens(int availableTokens)
		{
			_.Tokens.Value.SetText(TextService.Formatters.xNumber(availableTokens));
		}

		public void ShowHappyAnimation()
		{
			foreach (var kakamora in kakamoras)
			{
				var animator = kakamora.GetComponent<Animator>();
				animator.TryInitialize();
				// Each character plays a look_around state whose suffix is a number from
				// Random.Next(0, 2).
				animator.TryPlay("look_around " + BRARIMEX.BRARIMEXMath.Random.Next(0, 2));
			}
		}

		public void SetCanOpenMore(bool canGetMore, GameEntityCount openPrice)
		{
			_.OpenAnotherButton.SetVisible(canGetMore);
			// The open-another button shows only the count of the price, not its entity.
			_.OpenAnotherButton.Value.SetText(TextService.Formatters.Numeric(openPrice.count));
		}

		/// <summary>
		/// Tokens fly from the tokens icon to the open-another button's icon. The returned promise
		/// completes after 0.7 s and clears isAnimated when it does.
		/// </summary>
		public IPromise ShowSpendTokenAnimation(GameEntityCount openPrice)
		{
			var from = UnityTools.CenterPoint(_.Tokens.Icon.rectTransform);
			var destenation = new Brineria.Game.UI.uGUI.Windows.FlyDestenationPoint(
					_.OpenAnotherButton.Icon.rectTransform);
			Brineria.Game.WindowService.FlyResources.Burst(openPrice, from, destenation, 0.15f, 0.7f, false);
			isAnimated = true;
			return PromiseHelpers.Delay(0.7f).Tap(() =>
			{
				isAnimated = false;
			});
		}

		public void RenderStatic()
		{
			_.OpenAnotherButton.Label.SetText(TextService.KakamoraRewardsWindow.OpenAnotherButton);
			_.OpenCoconatButton.Label.SetText(TextService.KakamoraRewardsWindow.OpenButton);
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			_.XBtn.SubscribeClick(NotifyClose);
			// The second delegate is the command's availability check, so clicks made during the
			// token animation do nothing.
			_.OpenAnotherButton.SubscribeClick(Command.Create(() =>
			{
				KakamoraViewEvent.COLLECT_YET_ANOTHER.Emit(Dispatcher);
			}, () => !isAnimated));
			_.OpenCoconatButton.SubscribeClick(Command.Create(() =>
			{
				KakamoraViewEvent.COLLECT.Emit(Dispatcher);
			}, () => !isAnimated));
		}
	}
}
