/*
 * HUD button for a character order tied to one NPC. SetData binds the NPC and shows its profession
 * icon. A click cancels building editing, advances the quest flow with an open-trade-window
 * action, and then either continues the quest assist or focuses the NPC. MakeAssist puts a pulsing
 * tutorial finger over the icon that calls the same click handler, and CleanAssist removes it. The
 * widget is also an automation unit, available only while a quest task waits for the trade window
 * and the widget has not been clicked.
 */
using Brineria.Automation;
using Brineria.Game.Actions;
using Brineria.Game.AI.Runtime;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Windows.HUD.CharWidgets;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.WorldMap;
using Brineria.Game.Automation;

namespace Brineria.Game.UI.uGUI.Windows.HUD
{
	public class CharOrderWidget : View<CharOrderWidget.Links>, IAutomationUnit, IAutomationBehavior
	{
		public class Links : AnimatedButton
		{
			public GameObject Strobo
			{
				get { return this["strobo"]; }
			}

			public GameObject Attention
			{
				get { return this["attention"]; }
			}

			public Animator Animator
			{
				get { return this.GetComponentByObject<Animator>("animator"); }
			}
		}

		protected RuntimeNpc relatedNpc;
		protected uGUITutorialFinger finger;

		/// <summary>
		/// Set by MakeAssist and consumed by the next click, which then takes the quest-assist path
		/// instead of focusing the NPC.
		/// </summary>
		protected bool assistMode;

		/// <summary>
		/// Cleared by SetData; once set, IsAvailable reports false for the trade-window task.
		/// </summary>
		protected bool
		  isClicked;

		protected override void OnInitialize()
		{
			base.OnInitialize();

			@_.Strobo.Activate(false);
			@_.SubscribeClick(WidgetClickHandler);

			AutomationSystem.SubmitUnit(this, 500);

			@_.Animator.TryInitialize();

      @_.SetBlinking(true);
    }

		/// <summary>
		/// The finger is a shared registry object; if none is found, the method only leaves
		/// assistMode set.
		/// </summary>
		public void MakeAssist()
		{
			assistMode = true;

			if (!finger)
				finger = uGUIRegistry.Get<uGUITutorialFinger>();

			if (!finger)
				return;

			// Evaluated lazily, so the finger follows the icon's current screen position, not the
			// position at call time.
			var position = new FunctionValue<Vector2>(()
			  => @_.Icon.rectTransform.GetScreenRect().center);

			finger.SetFinger(FingerType.Pulse);
			finger.SetPosition(position);
			finger.onClick = WidgetClickHandler;
			finger.owner = this;
			finger.Open(true);

      @_.SetBlinking(true);
    }

		protected override void OnDisable()
		{
			base.OnDisable();

			CleanAssist();
		}

		public void CleanAssist()
		{
			// Only the widget that owns the finger may close it, so disabling one widget does not
			// remove another widget's assist.
			if (finger == null || !Equals(finger.owner))
				return;

			finger.Close();

      @_.SetBlinking(false);

      finger = null;
		}

		private void WidgetClickHandler()
		{
			StartBuildingCommand.CancelEditing(false);

			isClicked = true;
			var _relatedNpc = relatedNpc;
			// relatedNpc must be set by SetData before any click.
			var _questEntity = _relatedNpc.QuestEntity;

			QuestService.Advance(UIAdvanceData.OpenCharTradeWindow(_relatedNpc.humanoid));

			if (assistMode)
			{
				assistMode = false;

				// With a quest entity the assist continues on that quest; without one, the next
				// quest's assist starts.
				if (_questEntity != null)
					TaskService.QuestAssist(_questEntity, null);
				else
					QuestService.NextQuestAssist();

				CharWidgetsEvent.UPDATE.Emit();
			}
			else
				_relatedNpc.Focuser.Focus();

			CleanAssist();
		}

		public void SetData(RuntimeNpc npc)
		{
			relatedNpc = npc;
			isClicked = false;

			GameEntity owner = relatedNpc.humanoid;
			var entity = GameService.ActivePlayer.Staff.GetPlayerCreature(owner);

			// Only a PlayerProf updates the icon and attention marker; any other creature leaves
			// them as they were.
			PlayerProf prof = entity as PlayerProf;

			if (prof == null)
				return;

			AssetUri icon = prof.Entity.GetProfCircleIcon();

			@_.Icon.NextOverrideSprite(icon);
			@_.Attention.Activate(true);
		}

		public Animator Animator
		{
			get { return @_.Animator; }
		}

		#region IAutomationUnit implementation

		public bool IsAvailable
		{
			get
			{
				// Visibility is judged by the first CanvasGroup found under the widget, inactive
				// ones included; zero alpha means not available.
				var canvasGroup = gameObject.GetComponentInChildren<CanvasGroup>(true);
				var isVisible = canvasGroup.alpha > 0f;

				if (!isVisible)
					return false;

				foreach (var quest in GameService.ActivePlayer.Quests.Active)
				{
					foreach (IQuestTaskEntity task in quest.Tasks)
					{
						var staticTask = task as StaticQuestTaskEntity;

						// A task of any other type ends the scan with false.
						if (staticTask == null)
							return false;

						var objective = staticTask.Objective as UIObjective;
						var isAction = objective != null && objective.Action == UIAction.OpenCharTradeWindow;

						// The first open-trade-window objective decides: the widget is available
						// until it has been clicked.
						if (isAction)
							return !isClicked;
					}
				}

				return false;
			}
		}

		public IAutomationBehavior Behavior
		{
			get { return this; }
		}

		public IUnitAction Resolve(IAutomationActor actor)
		{
			var concreteButtonClick
			  = new ConcreteButtonClick();

			var buttonClick = concreteButtonClick.UseButton(@_.GameObject);

			// The click runs here, before the action is returned.
			buttonClick.Execute(actor);

			return concreteButtonClick;
		}

		#endregion
	}
}
