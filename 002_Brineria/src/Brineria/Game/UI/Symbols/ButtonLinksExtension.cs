using System;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.Symbols
{
	using UG = UnityEngine;
	using Brineria.UI;
	using Brineria.UI.uGUI;
	using Motion;

	public static class ButtonLinksExtension
	{
		public static void SubscribeClick(this ButtonLinks button, ICommand command)
		{
			// The command is captured here, so replacing onClick later does not change what this
			// handler runs.
			button.onClick = command; // Save command for others that may want it
			button.Events.TrySubscribe(UG.EventSystems.EventTriggerType.PointerClick, x => command.TryExecute());
		}

		public static void SubscribeClick(this ButtonLinks button, Action action)
		{
			button.onClick = Command.Create(action); // Save command for others that may want it
			// Reads onClick at click time, so a later reassignment of onClick takes effect.
			button.Events.TrySubscribe(UG.EventSystems.EventTriggerType.PointerClick, x => button.onClick.TryExecute());
		}

		public static void SetBlinking(this ColorBurnButton button, bool shouldBlink)
		{
			// Ensure we have a color-blink component
			var blink = button.ColorMotion;
			button.RequireColorBlink = shouldBlink;

			if (shouldBlink == true)
			{
				blink.UseOverrideByName(UICreationTools.BLINK);
				blink.Continue();
			}
			else if (blink != null)
			{
				// Rewind, drop the blink override and zero the burn so the button is not left
				// tinted partway through a blink.
				blink.AdvanceTo(0f);
				blink.ClearOverride();
				blink.LazyControl.Burn = 0f;
			}
		}

	}

}
