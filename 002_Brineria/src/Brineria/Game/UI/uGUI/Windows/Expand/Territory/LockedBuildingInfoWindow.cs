/*
 * Mediator and view for a popup that explains why a building cannot be built yet. On open, the
 * mediator picks one of three lock messages from the building's level and territory requirement.
 * It then renders title, description, lock text and icon, and hides all HUDs through a ticket that
 * is cleared on close. The close button, loss of focus and automation all end in the same handler,
 * which also closes the contract window.
 */
using System;
using Brineria;
using Brineria.Automation;
using Brineria.Game;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;
using Project;
using Project.Game;
using Brineria.Game.Controllers;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Controllers;

namespace Brineria.Game.UI.uGUI.Windows.Expand.Territory
{
	public class LockedBuildingInfoWindow : UIMediator<LockedBuildingInfoWindowView>
	{
		[HideInInspector] public BuildingEntity building;

		/// <summary>
		/// Active only between OnOpened and OnClosed; while it is active the HUDs stay hidden.
		/// </summary>
		protected Tickets.Ticket.Lazy notVisibleHud = GameTickets.NotVisibleAllHUDs.GetLazy();

		protected override void OnInitialize()
		{
			base.OnInitialize();

			view.Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);
		}

		protected override void OnOpened()
		{
			base.OnOpened();

			string lockedText;

			// The order of checks matters: the max-level message wins over the territory message,
			// which wins over the level requirement.
			if (building.Level >= GameSettingsEntity.MaxPlayerLevel)
			{
				lockedText = TextService.ExpandTerritory.CommingSoon;
			}
			else if (building.RequireTerritory(GameService.ActivePlayer).HasValue)
			{
				lockedText = string.Format(TextService.ExpandTerritory.BuildingTerrirtoryLock);
			}
			else
			{
				// Formats the lock text with the building's level as its only argument.
				lockedText = string.Format(TextService.ExpandTerritory.BuildingLock, building.Level);
			}

			view.Render(building.Localize(),
			            TextService.GetText(building.lockedDescription),
			            lockedText,
			            building.lockedIcon);

			notVisibleHud.IsActive = true;
		}

		protected override void OnClosed()
		{
			base.OnClosed();

			notVisibleHud.IsActive = false;
		}

		private void CloseHandler()
		{
			// Closes the contract window together with this popup.
			WindowService.ContractWindow.Close(true);
			this.Close();
		}

		protected override void OnLostFocus(FocusScope scope)
		{
			base.OnLostFocus(scope);

			CloseHandler();
		}

		public override bool IsAutomationAvailable()
		{
			// Automation may act whenever the popup is visible.
			return this.Visible;
		}

		protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
		{
			// The automated action presses the close button, so automation only dismisses the
			// popup.
			var concreteButtonClick
			  = windowUnit.concreteButtonClick.UseButton(view.@_.CloseButton.GameObject);

			return concreteButtonClick;
		}
	}

	public class LockedBuildingInfoWindowView : View
	{
		public readonly Links @_ = new Links();

		protected override void OnInitialize()
		{
			base.OnInitialize();

			UILinks.InitLinks(@_, gameObject);

			@_.CloseButton.SubscribeClick(NotifyClose);
		}


		public void Render(string title, string description, string lockedText, AssetUri lockedIcon)
		{
			@_.TitleText.SetText(title);
			@_.DescriptionText.SetText(description);
			@_.LockText.SetText(lockedText);

			GameResources.NextOverrideSprite((Image) @_.PlaceIcon, lockedIcon);
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();

			// Passing a null icon drops the override, so the locked icon is not kept after
			// release.
			GameResources.NextOverrideSprite((Image) @_.PlaceIcon, (IHaveIcon) null);
		}

		public class Links : uGUIElement.ElementLinker
		{
			public IUIText TitleText
			{
				get { return this.RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); }
			}

			public AnimatedButton CloseButton
			{
				get { return this.RequireLinks<AnimatedButton>("close-button"); }
			}

			public ImageQuick PlaceIcon
			{
				get { return this.GetComponentByObject<ImageQuick>("place-icon"); }
			}

			public IUIText LockText
			{
				get { return this.RequireCacheByObject<IUIText>("lock-text", UIFactory.GetTextFunc); }
			}

			public IUIText DescriptionText
			{
				get { return this.RequireCacheByObject<IUIText>("description-text", UIFactory.GetTextFunc); }
			}
		}
	}
}
