/*
 * Shows a context window for a selected creature, with its name, its mood and a pick button whose
 * look follows a command check. The window slides up from below its zone when shown and animates
 * out when it loses focus.
 */
using System.Linq;
using BRARIMEX;
using BRARIMEX.Engine;
using BRARIMEX.UI;
using BRARIMEX.uGUI;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;
using UUID = java.util.UUID;
using UUIDConsts = java.util.UUID.Consts;
using Brineria.Motion;
using Brineria.UI;
using Brineria.UI.uGUI;

using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;

using isoNPCHumanoid = Brineria.Game.AI.NPCHumanoid;
using isoRuntimeNpc = Brineria.Game.AI.Runtime.RuntimeNpc;

using isoMood = Brineria.Game.AI.Managers.Mood;

namespace Brineria.Game.UI.uGUI.Windows
{
	public class uGUICreatureContextWindow : uGUIWindow
	{
		public class Linker : uGUIElement.ElementLinker
		{
			public Text					Title						{ get { return this.GetComponentByObject<Text>("TITLE_TXT"); } }
			public Text					Info						{ get { return this.GetComponentByObject<Text>("INFO_TXT"); } }

			public AnimatedButton		Pick						{ get { return this.RequireLinks<AnimatedButton>("PICK_BTN"); } }

			public RectTransform		ZoneSize					{ get { return this["ZONE_SIZE"].TryRectTransform(); } }
		
			public override void Initialize()
			{
				base.Initialize();

				this.Pick.RequireImageEffect = true;
			}
		}

		public readonly Linker			_ = new Linker();

		public uGUICreatureContextWindow() : base() { }

		public CreatureContextData Data { get { return this.GetLazyViewDataAs<CreatureContextData>(); } }

		protected override void OnInitialize()
		{
			// The window type and the links are set before base initialization runs, so that
			// initialization already sees them.
			this.windowType = WindowType.Context;

			UILinks.InitLinks(this._, this.gameObject);
		
			base.OnInitialize();
		}

		protected override MotionComponent CreateDefaultVisibilityMotion()
		{
			MotionComponent motion = base.CreateDefaultVisibilityMotion();
			motion.Playback.Options.Duration(0.5f);
			return motion;
		}

		protected override void InitializeVisibilityMotion()
		{
			base.InitializeVisibilityMotion();

			TransformMoveMotion motion = this._.GameObject.RequireComponent<TransformMoveMotion>(
					(x) =>
					{
						// The window starts one zone height below and slides to its current local
						// position. For example, a height of 200 starts it at y = -200 with x = 0.
						x.from.UseConstant(new Vector3(0, -(this._.ZoneSize ?? this.RectTransform).GetLocalSize().y, 0));
						x.to.UseConstant(this.LocalPosition);
						EaseTools.UseBackEase(x.Playback.Ease, 0.3f, EasingMode.EaseOut);
						x.Playback.Options.Duration(0.5f);
					});

			this.visibilityMotions.Add(motion);

			// Jumping the motion to its start keeps the window in the hidden, lowered position
			// until it is shown.
			motion.AdvanceTo(0);
		}
		
		/// <summary>
		/// The command can only execute when the window's data holds a creature whose runtime NPC
		/// allows dragging. Execute does no null checks of its own, so it relies on this check
		/// having passed.
		/// </summary>
		private class PickCommand : ICommand
		{
			public uGUIController window;

			public void Execute()
			{
				var data = this.window.ViewData as CreatureContextData;
				data.Creature.Pick();
			}

			public bool CanExecute()
			{
				if(this.window == null) return false;
				
				var data = this.window.ViewData as CreatureContextData;
				if(data == null) return false;
				
				var creature = data.Creature;
				if(creature == null) return false;

				isoRuntimeNpc npc = creature.RuntimeNpc;
				if(npc == null) return false;

				if(!npc.CanBeDragged()) return false;

				return true;
			}
		}

		protected override void OnRepaint()
		{
			base.OnRepaint();

			isoNPCHumanoid creature = this.Data.Creature;
			isoRuntimeNpc runtimeNpc = creature != null ? creature.RuntimeNpc : null;
			// Without a runtime NPC the mood is None, so the info text receives null and the title
			// is left unchanged.
			isoMood mood = runtimeNpc != null ? runtimeNpc.Mood : isoMood.None;
			// The info text shows the runtime NPC's mood when it has one; with a runtime NPC, the
			// title shows the creature's name and the info text is blank when there is no mood.
			string info = (mood != isoMood.None) ? mood.ToString() : null;

			if(runtimeNpc != null)
			{
				string name = runtimeNpc.npcViewSettings.creatureEntity.name;

				if(info == null) info = string.Empty;
				this._.Title.SetText(name);
			}

			this._.Info.SetText(info);
			
			this._.Pick.GameObject.Activate(false);

			// The button style is DISABLED when the onClick CanExecuteOrNull check fails, and
			// NORMAL otherwise.
			this._.Pick.Style.SetState(!this._.Pick.onClick.CanExecuteOrNull() ? ColorState.DISABLED : ColorState.NORMAL);
		}

		protected override void OnLostFocus(FocusScope scope)
		{
			base.OnLostFocus(scope);
			// Losing focus hides the window with its visibility animation.
			this.AnimateVisibility(false);
		}
	}
}
