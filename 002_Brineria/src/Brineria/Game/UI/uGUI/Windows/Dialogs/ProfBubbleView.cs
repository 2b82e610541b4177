/*
 * Shows a speech bubble for a professional character: speech text, localized name, an optional
 * trade button and a reputation bar with level and XP progress. OnRender reads the bound data. A
 * click on the trade button becomes a TradeClicked event on the view's dispatcher, for whoever
 * listens to it. All element lookups go through the Links store, which InitLinks binds to this
 * game object during initialization, before any render.
 */
using DG.Tweening;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.Game.UI.Symbols;
using Project;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Dialogs
{
	public class ProfBubbleView : RState<ProfBubbleData>, IStaticRenderer
	{
		public readonly Links @_ = new Links();

		public static readonly EventID TradeClicked = (EventID) "TradeClicked";

		/// <summary>
		/// Registers a constructor with Factory once, when the type is first touched, so instances
		/// can be created from the type alone.
		/// </summary>
		static ProfBubbleView()
		{
			Factory.Initialize(typeof(ProfBubbleView), () => new ProfBubbleView());
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			UILinks.InitLinks(@_, gameObject);

			@_.TradeButton.SubscribeClick(() 
				=> Dispatcher.EmitID(TradeClicked));
		}

		public void RenderStatic()
		{
			@_.TradeButton.Label.SetText(GameLang.PROF_BUBBLE_TRADE_BUTTON);
		}

		protected override void OnRender()
		{
			var prof = data.prof;

			// A null speech keeps the text from the previous render instead of clearing it.
			if (data.speech != null)
			{
				@_.SpeechTxt.SetText(data.speech);
			}

			// Without a prof, the name, trade button and reputation bar keep whatever the last
			// render set.
			if (prof == null)
				return;

			RenderStatic();

			@_.NameTxt.SetText(prof.Entity.Localize());

			var proficiency = prof.Proficiency;

			@_.TradeButton.SetVisible(data.HasTradeButton);

			var levels = proficiency.Levels;
			// The bar is hidden when the proficiency has no level table, and the rest of the
			// render stops there.
			@_.Reputation.SetVisible(levels != null);

			if (levels == null) 
				return;

			@_.Reputation.Label.SetText(proficiency.Level.ToString());

			// Below max level the bar shows XP within the current level, clamped to the next
			// level's amount: offsetXP 120 with nextLvlXP 100 draws 100 of 100, a full bar.
			if (proficiency.Level < levels.MaxLevel)
			{
				var offsetXP = proficiency.OffsetXP;
				var nextLvlXP = proficiency.GetNextLevelOffsetXP();
				@_.Reputation.SetProgress(BRARIMEXMath.Min(offsetXP, nextLvlXP), nextLvlXP);
			}
			else
			{
				@_.Reputation.Value.SetText(
					TextService.ReputationLevelup.MaxLevel);

				@_.Reputation.SetNormalizedProgress(1f);
			}
		}

		public class Links : UILinksStore
		{
			public Project.Game.UI.uGUI.Elements.FilledProgressBar Reputation
			{
				get { return RequireLinks<Project.Game.UI.uGUI.Elements.FilledProgressBar>("reputation"); }
			}

			public IUIText NameTxt
			{
				get { return RequireCacheByObject<IUIText>("name-txt", UIFactory.GetTextFunc); }
			}

			public IUIText SpeechTxt
			{
				get { return RequireCacheByObject<IUIText>("speech-text", UIFactory.GetTextFunc); }
			}

			public AnimatedButton TradeButton
			{
				get
				{
					return RequireLinks<AnimatedButton>("trade-button");
				}
			}
		}
	}
}
