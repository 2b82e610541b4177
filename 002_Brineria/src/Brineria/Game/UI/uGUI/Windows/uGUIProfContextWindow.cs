/*
 * Drives a context window for one professional. It keeps the professional, its item entity, the
 * humanoid, a click callback and a decor in the shared view data, picks one of five layouts, and
 * repaints stars, buttons, info text and a progress bar to match. ResolveLayout maps an active
 * humanoid executor to CityFix and everything else to Default, so Arrive, Moving and Ribbon come
 * only from setting Layout directly. OnRepaint first switches widgets on or off per layout and
 * then fills them, while LateUpdate refreshes the CityFix progress bar every frame. Clicks, focus
 * loss and disabling all branch on the current layout.
 */
using System.Linq;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Brineria.ResourceSystem;
using Brineria.Game.Data;
using Brineria.Game.AI;
using BRARIMEX;
using BRARIMEX.Utility;
using BRARIMEX.Collections;
using Brineria.Motion;

namespace Brineria.Game.UI.uGUI.Windows
{
	public class uGUIProfContextWindow : uGUIWindow
	{
		/// <summary>
		/// Default and Moving show stars, Arrive and Ribbon show the info text, and CityFix shows
		/// the progress bar with either Execute or CompleteNow depending on whether the executor is
		/// busy.
		/// </summary>
		public enum LayoutType { Default, Arrive, CityFix, Moving, Ribbon }

		/// <summary>
		/// Keys into the view data for Prof and ProfEntity; the two setters keep at most one of
		/// them non-null.
		/// </summary>
		public static readonly string ProfProperty = "Prof";
		public static readonly string ProfEntityProperty = "ProfEntity";

		/// <summary>
		/// Receives the icon sprite requested in OnRepaint and pushes it onto the icon as an
		/// override sprite.
		/// </summary>
		protected readonly Reference profIconRef;

		public readonly Linker @_ = new Linker();

		/// <summary>
		/// Reset to Default in OnDisable, so a reused window starts from Default unless a caller
		/// sets Layout again.
		/// </summary>
		protected LayoutType layout = LayoutType.Default;
		/// <summary>
		/// Picked at random from FixTexts on the first repaint and cleared in OnDisable, so
		/// repaints while the window stays enabled keep the same phrase.
		/// </summary>
		protected string fixTextFormat;
		/// <summary>
		/// Decor whose Focused flag this window currently owns; SetDecor moves the flag, and focus
		/// events toggle it.
		/// </summary>
		protected Decor currentDecor;

		protected static readonly string[] FixTexts = new string[]
		{
			"Knows how to get job done in {0}!",
			"Can help tackle job in {0}!",
			"Has the skills to take care of {0}!",
		};

		/// <summary>
		/// Both handles follow the window's visibility: on while shown, off while hidden.
		/// </summary>
		protected Tickets.Ticket.Lazy halfVisibleHUD = GameTickets.HalfVisibleHUD.GetLazy();
		protected Tickets.Ticket.Lazy blockConstructionHovers = GameTickets.BlockConstructionHoverHighlight.GetLazy();

		public uGUIProfContextWindow()
		{
			profIconRef = Reference.Create(delegate(Reference x)
			{
				var sprite = x.AsSprite();
				@_.DefaultObject.Icon.SetOverrideSprite(sprite);
			});
		}

		public Brineria.Game.UI.Data.PlayerDisplayData Data { get { return GetLazyViewDataAs<Brineria.Game.UI.Data.PlayerDisplayData>(); } }
		/// <summary>
		/// Setting a non-null Prof writes null to ProfEntity, and because that write passes null it
		/// does not call back into Prof, so there is no recursion.
		/// </summary>
		public PlayerProf Prof
		{
			get { return viewData.GetObject(ProfProperty) as PlayerProf; }
			set 
			{
				ViewData[ProfProperty] = value;
				if (value != null)
				{
					ProfEntity = null;
				}
			}
		}

		public ItemEntity ProfEntity
		{
			get 
			{
				// An explicitly stored entity wins; otherwise the professional's own entity is
				// used, and the result is null when neither is set.
				return (viewData.GetObject(ProfEntityProperty) as ItemEntity) ?? Prof?.Entity;
			}
			set 
			{ 
				ViewData[ProfEntityProperty] = value;
				if (value != null)
				{
					Prof = null;
				}
			}
		}

		public NPCHumanoid Humanoid
		{
			get { return viewData.GetObject("Humanoid") as NPCHumanoid; }
			set { ViewData["Humanoid"] = value; }
		}

		public System.Action OnDoClick
		{
			get { return viewData.GetObject("OnDoClick") as System.Action; }
			set { ViewData["OnDoClick"] = value; }
		}

		public Decor Decor
		{
			get { return viewData.GetObject("ActiveDecor") as Decor; }
			set { ViewData["ActiveDecor"] = value; }
		}

		public LayoutType Layout
		{
			get { return layout; }
			set { reactive.SetProperty(ref layout, value, "Layout"); }
		}

		public void UpdateLayout()
		{
			Layout = ResolveLayout();
		}

		/// <summary>
		/// Lets a broadcast about any humanoid refresh the layout only when it concerns the
		/// humanoid this window shows.
		/// </summary>
		public void UpdateLayout(NPCHumanoid humanoid)
		{
			if (humanoid == Humanoid)
			{
				UpdateLayout();
			}
		}

		public LayoutType ResolveLayout()
		{
			NPCHumanoid humanoid = Humanoid;
			// Busy needs both an executor and an active one; any other state, including no
			// humanoid, resolves to Default.
			bool busy = humanoid != null && humanoid.executor != null && humanoid.executor.IsActive;
			return busy ? LayoutType.CityFix : LayoutType.Default;
		}

		public override void AnimateVisibility(bool setVisible)
		{
			base.AnimateVisibility(setVisible);

			// Sets both handles to the target state as soon as the animation starts;
			// OnVisibleChanged sets them again from the final Visible value.
			halfVisibleHUD.IsActive = blockConstructionHovers.IsActive = setVisible;
		}

		protected override void OnVisibleChanged()
		{
			base.OnVisibleChanged();
			var visible = Visible;
			blockConstructionHovers.IsActive = visible;
			halfVisibleHUD.IsActive = visible;
		}

		protected override void OnInitialize()
		{
			// The window type and links are set before base initialization, and the click handlers
			// are subscribed afterwards on the linked Execute and CompleteNow controls.
			windowType = WindowType.Context;
			UILinks.InitLinks(@_, gameObject);
			base.OnInitialize();

			@_.Execute.Events.TrySubscribe(EventTriggerType.PointerClick, OnExecuteClick);
			@_.CompleteNow.Events.TrySubscribe(EventTriggerType.PointerClick, OnCompleteNowClick);
		}

		protected override Brineria.Motion.MotionComponent CreateDefaultVisibilityMotion()
		{
			var motion = base.CreateDefaultVisibilityMotion();
			motion.Playback.Options.Duration(0.5f);
			return motion;
		}

		protected override void InitializeVisibilityMotion()
		{
			base.InitializeVisibilityMotion();

			// Slides the window up from one zone height below its place: with a zone height of 200
			// it moves from (0, -200, 0) to LocalPosition over 0.5 s with a back ease, matching
			// the fade duration.
			var moveMotion = @_.GameObject.RequireComponent<Brineria.Motion.TransformMoveMotion>((x) =>
			{
				x.from.UseConstant(new Vector3(0, -(@_.ZoneSize ?? RectTransform).GetLocalSize().y));
				x.to.UseConstant(LocalPosition);
				x.Playback.Ease.UseBackEase(0.3f);
				x.Playback.Options.Duration(0.5f);
			});
			visibilityMotions.Add(moveMotion);
			// Puts the move at its start so the window begins offset instead of flashing in place
			// before the motion plays.
			moveMotion.AdvanceTo(0);
		}

		protected override void OnRepaint()
		{
			base.OnRepaint();

			PlayerProf prof = Prof;
			Proficiency job = prof?.Proficiency;
			ItemEntity entity = ProfEntity;
			NPCHumanoid humanoid = Humanoid;

			string viewFamily = null;

			if (fixTextFormat == null)
			{
				fixTextFormat = FixTexts.GetRandom();
			}

			NpcActionExecutor executor = humanoid != null ? humanoid.executor : null;
			bool busy = executor != null && executor.IsActive;

			Decor decor = Decor;

			// Without an explicit decor, falls back to the decor the humanoid's view occupies;
			// viewFamily stays null when neither exists.
			if (decor == null && humanoid != null && humanoid.view != null)
			{
				decor = humanoid.view.GetOccupyDecor();
			}

			if (decor != null)
			{
				viewFamily = ViewFamily(decor);
			}

			// The first switch only chooses which widgets are active; the second fills the active
			// ones with text and state.
			switch (layout)
			{
				case LayoutType.Default:
					{
						@_.Stars.SetActive(true);
						@_.Execute.GameObject.Activate(true);
						@_.Info.Activate(false);
						@_.Progress.GameObject.Activate(false);
						@_.CompleteNow.GameObject.Activate(false);
						break;
					}
				case LayoutType.Moving:
					{
						@_.Stars.SetActive(true);
						@_.Execute.GameObject.Activate(true);
						@_.Info.Activate(false);
						@_.Progress.GameObject.Activate(false);
						@_.CompleteNow.GameObject.Activate(false);
						break;
					}
				case LayoutType.Arrive:
				case LayoutType.Ribbon:
					{
						@_.Info.Activate(true);
						@_.Execute.GameObject.Activate(true);
						@_.Progress.GameObject.Activate(false);
						@_.CompleteNow.GameObject.Activate(false);
						@_.Stars.SetActive(false);
						break;
					}
				case LayoutType.CityFix:
					{
						@_.Progress.GameObject.Activate(true);
						@_.Execute.GameObject.Activate(!busy);
						@_.CompleteNow.GameObject.Activate(busy);
						@_.Info.Activate(false);
						@_.Stars.SetActive(false);
						break;
					}
			}
			// With no entity the title is empty and the icon request uses AssetUri.Empty.
			string name = entity == null ? string.Empty : Lang.GetText(entity.Name);
			@_.Title.SetText(name);
			GameResources.NextSprite(profIconRef, entity == null ? AssetUri.Empty : entity.GetIconPath());

			switch (layout)
			{
				case LayoutType.Default:
					{
						if (job != null)
						{
							// Draws MaxLevel - 1 stars and fills by level plus fractional XP: with
							// MaxLevel 5, Level 3 and normalized offset 0.5, there are 4 stars
							// filled to 2.5.
							@_.Stars.InitialzieStars(job.MaxLevel - 1);
							@_.Stars.FillStars((job.Level - 1) + job.NormalizeOffsetXP());
						}

						@_.StarsInfo.SetText("Professional level");
						@_.Execute.Label.SetText("Okay");
						@_.Execute.Style.SetState(ColorState.ACTIVE);
						break;
					}
				case LayoutType.CityFix:
					{
						if (busy)
						{
							@_.CompleteNow.Value.SetText("2");
							// CompleteNow is drawn in the disabled style once the executor is
							// already force-expiring.
							@_.CompleteNow.Style.SetState(executor.IsForceExpire ? ColorState.DISABLED : ColorState.NORMAL);
							@_.Progress.LabelText.SetText(GetJobProcessText(null, viewFamily));
						}
						else
						{
							@_.Progress.LabelText.SetText(GetJobInfoText(null, viewFamily));
							@_.Execute.Label.SetText(GetJobButtonText(viewFamily));
							@_.Execute.Style.SetState(ColorState.ACTIVE);
						}
						break;
					}
				case LayoutType.Moving:
					{
						if (job != null)
						{
							@_.Stars.InitialzieStars(job.MaxLevel - 1);
							@_.Stars.FillStars((job.Level - 1) + job.NormalizeOffsetXP());
						}
						@_.StarsInfo.SetText("Professional level");
						@_.Execute.Label.SetText(GetJobButtonText(viewFamily));
						// In Moving the job button label is shown but styled disabled.
						@_.Execute.Style.SetState(ColorState.DISABLED);
						break;
					}
				case LayoutType.Arrive:
					{
						@_.Execute.Style.SetState(ColorState.ACTIVE);
						// The building name comes from the building-opening flow service, not from
						// this window's entity.
						@_.Info.SetText(string.Format("Hurray! New arrival in your country!\nBuild {0} to start them working!", Lang.GetText(BuildingOpeningFlowService.Mono.buildingEntity.Name)));
						@_.Execute.Label.SetText("Build!");
						break;
					}
				case LayoutType.Ribbon:
					{
						@_.Execute.Label.SetText("Cut!");
						@_.Execute.Style.SetState(ColorState.ACTIVE);
						@_.Info.SetText(string.Format("Hurray! Let's cut the ribbon now!", Lang.GetText(BuildingOpeningFlowService.Mono.buildingEntity.Name)));
						break;
					}
			}
		}

		/// <summary>
		/// Looks up the localized key GameConstants.FIX_DESC_ plus the action, or DEFAULT when
		/// action is null; a null result means no translation. Debug mode then returns the
		/// uppercased key, else a building-specific line or a generic one. OnRepaint passes a null
		/// construction, so it gets the generic line.
		/// </summary>
		public static string GetJobInfoText(PlayerBuilding construction, string action)
		{
			string id = GameConstants.FIX_DESC_ + (action ?? "DEFAULT");
			string rep = Lang.GetText(id, null);

			if (rep != null)
			{
				return rep;
			}
			else
			{
				if (Lang.Debug)
				{
					return id.ToUpper();
				}
				if (construction != null)
				{
					return string.Format("Knows how to get job done in {0}!", Lang.GetText(construction.Building.Name));
				}

				return "Knows how to get job done!";
			}
		}

		/// <summary>
		/// Same lookup scheme as GetJobInfoText, using the GameConstants.FIXING_ prefix and
		/// "Busy..." as the last fallback.
		/// </summary>
		public static string GetJobProcessText(PlayerBuilding construction, string action)
		{
			string id = GameConstants.FIXING_ + (action ?? "DEFAULT");
			string rep = Lang.GetText(id, null);

			if (rep != null)
			{
				return rep;
			}
			else
			{
				if (Lang.Debug)
				{
					return id.ToUpper();
				}
				if (construction != null)
				{
					return "Takes care of " + Lang.GetText(construction.Building.Name);
				}

				return "Busy...";
			}
		}

		/// <summary>
		/// Same lookup scheme using the GameConstants.FIX_BTN_ prefix, with no building-specific
		/// fallback.
		/// </summary>
		public static string GetJobButtonText(string action)
		{
			string id = GameConstants.FIX_BTN_ + (action ?? "DEFAULT");
			string rep = Lang.GetText(id, null);

			if (rep != null)
			{
				return rep;
			}
			else
			{
				return Lang.Debug ? id.ToUpper() : "Execute!";
			}
		}

		/// <summary>
		/// Focus is held throughout a tutorial; otherwise pointer clicks and drags, or a reason
		/// that is not a UIFocusReason, let focus go, and anything else defers to the base rule.
		/// </summary>
		public override bool CanLoseFocus(FocusScope scope, object other)
		{
			if (HUDWindow.Mono.IsTutorial)
			{
				return false;
			}

			UIFocusReason reason = scope.Reason as UIFocusReason;

			if (reason == null)
			{
				return true;
			}

			UIFocusEventType focusEventID = reason.FocusEventID;

			switch (focusEventID)
			{
				case UIFocusEventType.PointerClick:
				case UIFocusEventType.PointerDrag:
					return true;

				default:
					return base.CanLoseFocus(scope, other);
			}
		}
		/// <summary>
		/// Closes only if the humanoid is the one this window currently shows.
		/// </summary>
		public void CloseForHumanoid(NPCHumanoid humanoid)
		{
			if (humanoid == Humanoid)
			{
				this.Close(true);
			}
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();

			// Runs every frame so the countdown and slider move between repaints.
			UpdateDynamicValues();
		}
		protected override void OnDisable()
		{
			base.OnDisable();
			// Clearing the view data drops Prof, ProfEntity, Humanoid, OnDoClick and Decor
			// together.
			if (viewData != null)
			{
				viewData.Clear();
			}
			layout = LayoutType.Default;
			fixTextFormat = null;
		}

		void UpdateDynamicValues()
		{
			switch (layout)
			{
				case LayoutType.CityFix:
					{
						NpcActionExecutor executor = Humanoid.executor;
						// The slider is shown only while the executor is active and TimeLeft is
						// below 2592000; the label is the ceiling of TimeLeft in whole seconds,
						// formatted as time left.
						bool vasible = executor.IsActive && executor.TimeLeft < 2592000f;

						@_.Progress.Slider.Activate(vasible);
						if (vasible)
						{
							string valueLabel = executor.TimeLeft < 2592000f ? TextService.Formatters.GetTimeLeft(Mathf.CeilToInt(executor.TimeLeft), true) : "∞";
							@_.Progress.Slider.SetNormalized(executor.Progress);
							@_.Progress.ValueText.SetText(valueLabel);
						}
					}
					break;
			}
		}

		/// <summary>
		/// Default blurs UI focus, CityFix invokes the stored callback if one is set, Arrive
		/// forwards a click to the first view of the professional's creature bubble and closes, and
		/// Ribbon cuts the ribbon and closes; Moving does nothing.
		/// </summary>
		void OnExecuteClick(uGUIEventListener source)
		{
			switch (layout)
			{
				case LayoutType.Default:
					{
						FocusService.Mono.UI.Blur(true);
						break;
					}

				case LayoutType.CityFix:
					{
						if (OnDoClick != null)
						{
							OnDoClick();
						}
						break;
					}
				case LayoutType.Arrive:
					{
						uGUICreatureContextBubble bubble = BuildingOpeningFlowService.Mono.professional.humanoid.Bubble as uGUICreatureContextBubble;

						if (bubble)
						{
							bubble.Views[0].EventListener.Execute(EventTriggerType.PointerClick);
							this.Close(true);
						}
						break;
					}
				case LayoutType.Ribbon:
					{
						BuildingOpeningFlowService.CutTheRibbon();
						this.Close(true);
						break;
					}
			}
		}

		void OnCompleteNowClick(uGUIEventListener source)
		{
			switch (layout)
			{
				case LayoutType.CityFix:
					{
						NpcActionExecutor executor = Humanoid.executor;

						if (executor != null)
						{
							// Marked dirty before accelerating so the next repaint reflects the
							// executor's new state.
							SetDirty();
							executor.Accelerate();
						}
						break;
					}
			}
		}

		/// <summary>
		/// Passing the current decor again is a no-op; otherwise the old decor loses Focused and
		/// the new one, if any, gains it.
		/// </summary>
		public void SetDecor(Decor decor)
		{
			if (currentDecor == decor) return;

			if (currentDecor != null)
			{
				currentDecor.Focused = false;
			}
			currentDecor = decor;
			if (currentDecor != null)
			{
				currentDecor.Focused = true;
			}
		}

		protected override void OnGotFocus(FocusScope scope)
		{
			// In Arrive both the base focus handling and the decor highlight are skipped.
			switch (layout)
			{
				case LayoutType.Arrive:
					break;
				default:
					{
						base.OnGotFocus(scope);
						if (currentDecor != null)
						{
							currentDecor.Focused = true;
						}
						break;
					}
			}
		}
		protected override void OnLostFocus(FocusScope scope)
		{
			base.OnLostFocus(scope);
			if (currentDecor != null)
			{
				currentDecor.Focused = false;
			}

			// Default and CityFix close when focus is lost, while the other layouts stay open;
			// SetDecor(null) at the end releases currentDecor in every case.
			switch (layout)
			{
				case LayoutType.Default:
				case LayoutType.CityFix:
					this.Close(true);
					break;
			}

			SetDecor(null);
		}

		/// <summary>
		/// Takes the last dot-separated part of ViewName and strips a trailing numeric stage:
		/// "props.bench_2" gives "bench", "props.bench_big" stays "bench_big", and a name without
		/// dots is used whole.
		/// </summary>
		public static string ViewFamily(Decor decor)
		{
			string[] splits = decor.ViewName.Split('.');
			string last = splits.GetLast();
			string viewFamily = last;
			int dot = last.LastIndexOf('_');
			int stage;
			if (dot >= 0 && int.TryParse(last.Substring(dot + 1), out stage))
			{
				viewFamily = last.Substring(0, dot);
			}
			return viewFamily;
		}

		/// <summary>
		/// Adds star widgets found by object name and enables blinking and the image effect on both
		/// action buttons during initialization.
		/// </summary>
		public class Linker : BottomProgressLinker
		{
			public uGUIStarsController Stars { get { return RequireComponentByObject<uGUIStarsController>("STARS", null); } }
			public Text StarsInfo { get { return GetComponentByObject<Text>("STARS_INFO_TEXT"); } }

			public override void Initialize()
			{
				base.Initialize();
				Execute.AutoPlayBlink = true;
				CompleteNow.AutoPlayBlink = true;

				Execute.RequireImageEffect = true;
				CompleteNow.RequireImageEffect = true;
			}
		}
	}
}
