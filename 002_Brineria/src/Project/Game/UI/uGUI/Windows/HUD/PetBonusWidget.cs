/*
 * Runs a HUD popup that appears when a runtime buff is applied in its UI trigger state. It shows
 * the owning pet's icon, name and buff name, plus either a numeric hint or a text label. The
 * Animator's "show" bool drives visibility, and a delay promise hides the popup after 3 seconds.
 * Pressing keeps the hint visible and cancels the timer; releasing starts a 1.5 second timer.
 * isReadyToShow blocks new popups until 0.2 seconds after hiding, when the sprites are cleared.
 * Subclasses set isStandAlone to skip the buff subscription and all timers.
 */
using Brineria.Game;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Project.Game.UI.uGUI.Windows.HUD
{

	public class PetBonusWidget : Brineria.Game.UI.View<PetBonusWidget.Links>
	{
		/// <summary>
		/// Holds at most one pending hide timer; DesrtoyPromice cancels it before a new one is set.
		/// </summary>
		protected Promises.IPromise showPromice;
		protected bool isStandAlone;
		public bool isReadyToShow = true;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			UnityTools.TryEnable(@_.IconEffect, false);
			@_.Button.Initialize();

			if (!isStandAlone)
			{
				Context.Game.Tie<RuntimeBuff, BuffState>(RuntimeBuff.APPLY, ApplyBuffHandler);
			}

			EventListener.AddEvent(EventTriggerType.PointerDown, PointerDownHandler);
			EventListener.AddEvent(EventTriggerType.PointerUp, PointerUpHandler);

			@_.Hint.SetVisible(false);
		}

		private void PointerUpHandler(uGUIEventListener evt)
		{
			@_.Hint.SetVisible(false);
			CreatePromice(1.5f);
		}

		private void PointerDownHandler(uGUIEventListener evt)
		{
			@_.Hint.SetVisible(true);
			DesrtoyPromice();
		}

		protected void ApplyBuffHandler(RuntimeBuff buff, BuffState state)
		{
			// Ignores the None state, states that do not match the buff's uiTrigger, and buffs
			// that arrive while a popup is still showing.
			if (state == BuffState.None || buff.entity.uiTrigger != state || !isReadyToShow) return;
			UpdateData(buff);
			Show();
		}

		protected void UpdateData(PetEntity petEntity, BuffEntity buffEntity, RuntimeBuff runtimeBuff)
		{
			if (petEntity == null) return;

			GameResources.NextOverrideSprite(@_.Icon, petEntity);
			@_.Hint.Label.SetText(petEntity.Localize());
			@_.Hint.Value.SetText(TextService.GetText(petEntity.BuffName));

			bool hasRuntimeBuff = runtimeBuff != null;
			// Numeric mode is chosen when the buff has a hint icon; otherwise the plain label is
			// shown.
			bool isNumeric = !buffEntity.hintIcon.IsEmpty;

			@_.Numeric.SetVisible(isNumeric);
			@_.Label.Activate(!isNumeric);

			if (isNumeric)
			{
				if (hasRuntimeBuff)
				{
					GameResources.NextOverrideSprite(@_.Numeric.Icon, buffEntity.hintIcon);
					string textFormat = TextService.GetText(buffEntity.hintValue);
					string text = petEntity.Buff.GetViewValue(runtimeBuff.config);
					// The view value is put into the localized format; for example, a format
					// "+{0}" with a view value "10" gives "+10".
					string value = string.Format(textFormat, text);
					@_.Numeric.Value.SetText(value);
				}

				// Even in numeric mode, the numeric block is shown only when a runtime buff
				// exists.
				@_.Numeric.SetVisible(hasRuntimeBuff);
			}
			else
			{
				string value = TextService.GetText(buffEntity.hintValue);
				@_.Label.SetText(value);
			}
		}

		private void UpdateData(RuntimeBuff buff)
		{
			PetEntity petEntity = buff.owner as PetEntity;
			BuffEntity buffEntity = buff.entity;

			UpdateData(petEntity, buffEntity, buff);
		}

		public void Show()
		{
			isReadyToShow = false;
			@_.Animator.TrySetBool("show", true);
			ResetPromice();
		}

		private void ResetPromice()
		{
			DesrtoyPromice();
			CreatePromice();
		}

		private void DesrtoyPromice()
		{
			// Rejecting the pending delay stops HideWidgetHandler from running. The cast expects
			// Delay to return a Deferred.
			if (showPromice != null) ((Deferred)(object)showPromice).RejectClear();
			showPromice = null;
		}

		private void CreatePromice(float waitTime = 3.0f)
		{
			// Standalone widgets never create a timer, so they are not hidden automatically.
			if (isStandAlone == false)
			{
				showPromice = PromiseHelpers.Delay(waitTime);
				showPromice.Done(HideWidgetHandler);
			}
		}

		private void HideWidgetHandler()
		{
			@_.Hint.SetVisible(false);
			@_.Animator.TrySetBool("show", false);
			DesrtoyPromice();
			// The short delay lets the hide animation play before the sprites are cleared and a
			// new popup is allowed.
			PromiseHelpers.Delay(0.2f).Done(CompleteHandler);
		}

		protected virtual void CompleteHandler()
		{
			GameResources.ClearSprite(@_.Icon);
			GameResources.ClearSprite(@_.Hint.Icon);
			isReadyToShow = true;
		}




		public class Links : Brineria.Game.UI.Symbols.ButtonLinks
		{



			public Brineria.Game.UI.uGUI.uGUIMaterialImageEffect IconEffect
			{
				get { return GetComponentByObject<Brineria.Game.UI.uGUI.uGUIMaterialImageEffect>("icon"); }
			}

			public Brineria.Game.UI.Symbols.ButtonLinks Hint
			{
				get { return RequireLinks<Brineria.Game.UI.Symbols.ButtonLinks>("hint"); }
			}

			public Brineria.Game.UI.Symbols.ButtonLinks Numeric
			{
				get { return RequireLinks<Brineria.Game.UI.Symbols.ButtonLinks>("numeric"); }
			}

			public Animator Animator
			{
				get { return RequireComponentByObject<Animator>("animator"); }
			}

			public Brineria.Game.UI.Symbols.AnimatedButton Button
			{
				get { return RequireLinks<Brineria.Game.UI.Symbols.AnimatedButton>("button"); }
			}




			
		}
	}
}
