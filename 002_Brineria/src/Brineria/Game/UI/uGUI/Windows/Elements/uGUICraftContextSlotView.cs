namespace Brineria.Game.UI.uGUI.Windows.Elements
{
	using System;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using BRARIMEX;
	using BRARIMEX.Utility;
	using Brineria.Automation;
	using Brineria.Game.UI.Symbols;
	using Brineria.Game.UI.Windows.TimeControl;
	using Brineria.ResourceSystem;
	using Brineria.UI;
	using Brineria.UI.uGUI;

	/// <summary>
	/// One slot of the craft window's queue: the outcome icon of the contract at its index, the
	/// time left while that contract runs, and a tap that collects it once ready.
	/// </summary>
	public class uGUICraftContextSlotView : uGUIElement
	{
		public class Linker : ButtonLinks
		{
			public IUIText Time { get { return RequireCacheByObject<IUIText>("TIME-TXT", UIFactory.GetTextFunc); } }
			public Animator Animator { get { return GetComponentByObject<Animator>("animator"); } }
			public GameObject DropZone { get { return this["drop-zone"]; } }
			public TimeControlView.RushButton CompleteNow { get { return this["COMPLETE-NOW-BTN"] != null ? RequireLinks<TimeControlView.RushButton>("COMPLETE-NOW-BTN") : null; } }
		}

		public readonly Linker @_ = new Linker();

		public int index;
		public PlayerContractQueue queue;
		public uGUICraftContextWindow window;

		/// <summary>
		/// Set on repaint: an empty slot takes a dropped job.
		/// </summary>
		public bool isAvailableToDrop;

		/// <summary>
		/// An owned slot with no contract, free to take a job.
		/// </summary>
		public bool IsAvailable
		{
			get { return queue != null && index < queue.Capacity && queue[index] == null; }
		}

		/// <summary>
		/// Taps the slot.
		/// </summary>
		public IUnitAction Resolve(IAutomationActor actor)
		{
			return window ? window.windowUnit.concreteButtonClick.UseButton(gameObject) : null;
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			UILinks.InitLinks(@_, gameObject);
			EventListener.AddEvent(EventTriggerType.PointerClick, ClickHandler);
		}

		private void ClickHandler(uGUIEventListener source)
		{
			var contract = queue != null ? queue[index] : null;
			if (contract != null && contract.DataState == ContractState.Ready && window)
			{
				window.CollectContract(contract);
			}
		}

		protected override void OnRepaint()
		{
			base.OnRepaint();

			var contract = queue != null ? queue[index] : null;
			var outcome = contract != null ? contract.GetOutcomeView() : GameEntity.Void;
			var valid = !outcome.IsVoid;
			isAvailableToDrop = !valid;

			@_.Icon.Activate(valid);
			GameResources.NextOverrideSprite(@_.Icon, valid ? outcome.AsObject() as IHaveIcon : null);
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();

			var contract = queue != null ? queue[index] : null;
			var running = contract != null && queue.GetActiveContract() == contract && contract.view.Data.IsRunning;

			@_.Time.SetText(running ? TextService.Formatters.GetTimeLeft((int)contract.view.ViewTimeLeft().TotalSeconds) : string.Empty);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			queue = null;
		}

		public void ReleaseResources()
		{
			if (!initialized)
			{
				return;
			}

			GameResources.NextOverrideSprite(@_.Icon, (IHaveIcon)null);
		}
	}
}
