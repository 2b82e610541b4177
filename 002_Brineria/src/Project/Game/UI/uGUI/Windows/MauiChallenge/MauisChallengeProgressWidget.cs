/*
 * Shows the overall progress of the challenge and its step rewards. OnInitialize prepares the fill
 * bar once. SetData then pushes the model's OverallProgress into that bar and its stepInfos into a
 * data group, and each item renderer in that group toggles a claimed marker and sets an icon.
 * Child views are found by string keys through Links, so a key renamed in the prefab breaks its
 * lookup.
 */
using Brineria;
using Brineria.UI;
using UnityDebug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.UI;
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.MVCS;
using Brineria.UI.uGUI;
using Brineria.ResourceSystem;
using Brineria.Game.Controllers;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.Windows.MauiChallenge;
using Brineria.Game.Commands;
using BRARIMEX.Utility;
using Project.Game.UI.uGUI.Elements;
using Project.Game.UI.uGUI.Windows.MauiChallenge;

namespace Project.Game.UI.uGUI.Windows.MauiChallenge
{
	public class MauisChallengeProgressWidget : View<MauisChallengeProgressWidget.Links>
	{
		public MauisChallengeProgressWidget()
		{
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// Done once here, so later SetData calls only need to update the normalized progress
			// value.
			_.ProgressFill.Initialize();
		}

		public void SetData(MauiChallengeViewModel model)
		{
			_.ProgressFill.SetNormalizedProgress(model.OverallProgress);
			_.ChestRewrds.SetData(model.stepInfos);
		}

		public class Links : UILinksStore
		{

			public FilledProgressBar ProgressFill
			{
				get { return this.RequireLinks<FilledProgressBar>("progress-fill"); }
			}

			public ChallengeStepDataGroup ChestRewrds
			{
				get { return this.RequireView<ChallengeStepDataGroup>("steps"); }
			}

			public class ChallengeStepDataGroup : ConstDataGroup<ChallengeStepItem, ChallengeStepData>
			{

			}

			public class ChallengeStepItem : ItemRenderer<ChallengeStepData>
			{
				public StepLinks _ = new StepLinks();

				public ChallengeStepItem()
				{
				}

				protected override void OnInitialize()
				{
					base.OnInitialize();
					// Each step item binds its own StepLinks to its own game object, because the
					// outer Links only covers the widget itself.
					UILinks.InitLinks(_, gameObject);
				}

				public override void SetData(ChallengeStepData data)
				{
					base.SetData(data);
					// The claimed marker follows isReached: it is shown when the step is reached
					// and hidden otherwise.
					_.ClaimedState.Activate(data.isReached);
					GameResources.NextOverrideSprite(_.Image, data.icon);
				}

				public class StepLinks : UILinksStore
				{
					public GameObject ClaimedState { get { return RequireContainer("claimed-state"); } }

					public Image Image
					{
						get { return GetComponentByObject<Image>("image"); }
					}

				}
			}

		}
	}
}
