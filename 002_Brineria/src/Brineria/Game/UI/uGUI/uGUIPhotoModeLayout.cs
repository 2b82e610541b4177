/*
 * Runs the photo mode overlay. ActivatePhotoMode fades the layout, toggles the game's photo view
 * and a HUD-hiding ticket, and on exit resets camera and color state. While active, view toggles
 * swap the camera matrix through CameraControl. A Normal entry plus one toggle per AmplifyService
 * asset blends color grading. Capture writes a PNG of the camera view to the persistent data path.
 */
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using UnityEngine.UI;
using BRARIMEX.Utility;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows;
using Promises;
using System.IO;
using System;

namespace Brineria.Game.UI.uGUI
{
	public class uGUIPhotoModeLayout : uGUIElement
	{
		public class Linker : UILinksStore
		{
			public UnityEngine.GameObject ViewControl => this["VIEW_CONTROL"];

			public ToggleGroup ViewControlToggles => this.GetComponent<ToggleGroup>("VIEW_CONTROL_TOGGLES", "VIEW_CONTROL");

			public UnityEngine.GameObject FilterControl => this["FILTER_CONTROL"];

			public ToggleGroup FilterControlToggles => this.GetComponent<ToggleGroup>("FILTER_CONTROL_TOGGLES", "FILTER_CONTROL");

			public AnimatedButton AmplifyToggle => this.RequireLinks<AnimatedButton>("FILTER_TOGGLE");

			public AnimatedButton Back => this.RequireLinks<AnimatedButton>("BACK");

			public AnimatedButton Capture => this.RequireLinks<AnimatedButton>("CAPTURE");

			public AnimatedButton Normal => this.RequireLinks<AnimatedButton>("NORMAL");

			public AnimatedButton Fisheye => this.RequireLinks<AnimatedButton>("FISHEYE");

			public AnimatedButton Orthographic => this.RequireLinks<AnimatedButton>("ORTHOGRAPHIC");
		}

		public readonly Linker _ = new Linker();
		/// <summary>
		/// While active, this ticket keeps the HUD hidden.
		/// </summary>
		protected Tickets.Ticket.Lazy notVisibleHUD = GameTickets.NotVisibleHUD.GetLazy();
		protected Motion.uGUIFadeMotion selfFadeMotion;

		public class AmplifyToggleClick : ICommand
		{
			public ResourceOptions options;

			/// <summary>
			/// A default, invalid ResourceOptions stands for the Normal entry and blends to null.
			/// </summary>
			public void Execute()
			{
				if(options.IsValid())
				{
					AmplifyService.BlendTo(AssetSystem.RetryDynamic(options), 0.5f);
				}
				else
				{
					AmplifyService.BlendTo(null, 0.5f);
				}
			}

			public bool CanExecute()
			{
				// A click that arrives during a blend is refused.
				return !AmplifyService.IsBlending;
			}
		}

		public void ActivatePhotoMode(bool activate)
		{
			AnimateVisibility(activate);

			if(GameService.Active != null)
			{
				GameService.Active.View.PhotoView.Active = activate;
			}

			notVisibleHUD.IsActive = activate;

			Windows.uGUIHUDWindow hudWindow = WindowService.HUDWindow as Windows.uGUIHUDWindow;
			if(hudWindow && hudWindow.clock)
			{
				hudWindow.clock.fadeMotion.ToDrivenCanvas(activate);
			}

			if(activate)
			{
				// Entering photo mode always starts from the normal camera matrix and the original
				// Normal color entry.
				_.Normal.Toggle.SetOn(true);
				_.AmplifyToggle.Toggle.SetOn(true);
			}
			else
			{
				if(hudWindow)
				{
					hudWindow.transparencyMotion.waitForSeconds = 0.1f;
				}

				_.ViewControlToggles.TurnOff();
				_.FilterControlToggles.TurnOff();
				TryRestoreDefaultMatrix();
				AmplifyService.BlendToDefault();
			}
		}

		protected override void OnInitialize()
		{
			_.InitLinks(gameObject);
			base.OnInitialize();

			_.Capture.Events.TrySubscribe(UnityEngine.EventSystems.EventTriggerType.PointerClick, OnCaptureClick);
			_.Back.Events.TrySubscribe(UnityEngine.EventSystems.EventTriggerType.PointerClick, (x) =>
			{
				ActivatePhotoMode(false);
			});

			// The camera toggles act only when switched on; switching one off changes nothing and
			// leaves the matrix to whichever toggle turns on next.
			_.Normal.Toggle.TrySubscribe((bool active) =>
			{
				if(active)
				{
					TryRestoreDefaultMatrix();
				}
			});

			_.Orthographic.Toggle.TrySubscribe((bool active) =>
			{
				// With no CameraControl instance the toggle is ignored.
				CameraControl control = CameraControl.Mono;
				if(control == null)
				{
					return;
				}

				if(active)
				{
					control.ToOrthoMatrix(40f);
				}
			});

			_.Fisheye.Toggle.TrySubscribe((bool active) =>
			{
				CameraControl control = CameraControl.Mono;
				if(control == null)
				{
					return;
				}

				if(active)
				{
					control.ToFisheyeMatrix(90f);
				}
			});

			var assets = AmplifyService.assets;
			var originButton = _.AmplifyToggle;
			// The prefab's own toggle becomes the Normal entry, and each asset then gets a clone
			// of its GameObject wired the same way.
			InitializeAmplifyToggle(originButton, default(ResourceOptions));

			for(int i = 0, count = assets.Length; i < count; i++)
			{
				var asset = assets[i];

				var clon = originButton.GameObject.Clone();
				var button = new AnimatedButton();
				button.InitLinks(clon);

				InitializeAmplifyToggle(button, asset);
			}
		}


		private void InitializeAmplifyToggle(AnimatedButton button, ResourceOptions options)
		{
			Toggle toggle = button.Toggle;
			if(toggle != null)
			{
				// The user cannot change the toggle directly; the click handler below is where it
				// gets switched on.
				toggle.interactable = false;
				toggle.isOn = false;
			}

			if(!options.IsValid())
			{
				button.Label.SetText("Normal");
			}
			else
			{
				// The label is the localized text under GameConstants.LUT_ joined with the asset's
				// file name.
				button.Label.SetText(Lang.GetText(GameConstants.LUT_ + options.uri.filename));
			}

			button.onClick = new AmplifyToggleClick() { options = options };
			button.Events.TrySubscribe(UnityEngine.EventSystems.EventTriggerType.PointerClick, (x) =>
			{
				int result = button.onClick.TryExecute();
				if(result <= 0)
				{
					button.Toggle.SetOn(true);
				}
			});
		}

		private void TryRestoreDefaultMatrix()
		{
			CameraControl control = CameraControl.Mono;
			if(control == null)
			{
				return;
			}

			control.ToDefaultMatrix();
		}

		private void OnCaptureClick(uGUIEventListener x)
		{
			CameraControl control = CameraControl.Mono;
			if(control == null)
			{
				return;
			}

			var shotConfig = CaptureConfig.CreateDefaultConfig();
			// TakeScreenshot returns a promise, and the file is written in Tap once a texture
			// arrives.
			shotConfig.TakeScreenshot(control.camera)
				.Tap((texture) =>
				{
					StoreScreenshot(shotConfig, texture);
				});
		}

		private void StoreScreenshot(CaptureConfig shotConfig, UnityEngine.Texture2D texture)
		{
			// Names use local time to the second plus the config scale, so two captures in the
			// same second at the same scale share a name and the later write replaces the earlier
			// one.
			string name = string.Format("Screenshot_{0}_x{1}.png", DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"), shotConfig.scale);
			string folder = UnityEngine.Application.persistentDataPath;
			string filePath = Path.Combine(folder, name);

			File.WriteAllBytes(filePath, texture.EncodeToPNG());
		}

		protected override Motion.MotionComponent CreateDefaultVisibilityMotion()
		{
			// Keeps the default motion as a fade motion; the as cast leaves the field null when
			// the motion is some other type.
			return selfFadeMotion = base.CreateDefaultVisibilityMotion() as Motion.uGUIFadeMotion;
		}
	}
}
