/*
 * Lets the player mark an area of grid cells on the terrain. Shift+A toggles marking mode, and
 * SetMarking(false) also cancels the filler promise. While marking is on, the camera is blocked.
 * On each frame the pointer is down, the terrain is raycast to a grid cell. The first such cell
 * starts a MarkingTicket, and later cells move its end cell. Each frame with marking off unblocks
 * the camera and disposes the ticket.
 */
using CityBuilder.Grid;
using CityBuilder.Managers;
using JetBrains.Annotations;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX.Reactive;
using BRARIMEX.ServiceLocation;
using UnityEngine;

public class MarkerTool : MonoBehaviour
{
	public static class Meta
	{
		[UsedImplicitly]
		public static readonly string Marking = nameof(Marking);
	}

	private bool _marking;

	public float windowWidth = 200;
	public float windowHeight = 200;

	protected ReactiveProxy mMediator;
	private GridRaycaster _gridraycaster;
	private CityGenerator _cityGenerator;
	private GridOperations _gridOperations;
	private GridManager _gridManager;

	private CellArea mCells;
	protected MarkingTicket mMarkingTicket;

	public bool Marking
	{
		get => _marking;
		protected set => mMediator.SetProperty<bool>(ref _marking, value, Meta.Marking);
	}

	public ICancelablePromise filler;

	private void Start()
	{
		_gridraycaster = Services.Get<GridRaycaster>();
		_cityGenerator = Services.Get<CityGenerator>();
		_gridManager = Services.Get<GridManager>();

		mCells = new CellArea(GridCell.Get(0, 0), GridCell.Get(20, 20));
	}

	private void Awake()
	{
		// Created in Awake so that the Marking setter, which goes through the mediator, works
		// before any Start or Update runs.
		mMediator = new ReactiveProxy(this);
		Services.Bind<MarkerTool>().ToConstant(this);
	}

	public void SetMarking(bool state)
	{
		Marking = state;

		if (!state)
		{
			filler.TryCancel();
		}
	}

	public bool inputDown;

	private void Update()
	{
		// Toggles only on the frame A is released while left Shift is held.
		if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyUp(KeyCode.A))
		{
			SetMarking(!Marking);
		}

		if (Marking)
		{
			CameraControl.GlobalBlocker.SetBlock(true);

			// Reads pointer 0 first and falls back to pointer -1 only when pointer 0 has no state;
			// state keeps whichever read ran last.
			if (!uGUIBackRaycaster.EventListener.GetPointerState(0, out uGUIEventListener.PointerState state) && uGUIBackRaycaster.EventListener.GetPointerState(-1, out state))
			{
			}

			if (state.isDown)
			{
				var position = _gridraycaster.InputPositionOnScreen;

				var ray = Camera.main.ScreenPointToRay(position);

				TerrainManager.Raycast(ray, out var info);

				var terrainPosition = info.point;

				// The ticket stays alive across pointer releases while marking is on, so a later
				// press moves the end of the existing marking instead of starting a new one.
				if (mMarkingTicket != null)
				{
					mMarkingTicket.SetEndCell(GridCell.FromPosition(terrainPosition));
				}
				else
				{
					mMarkingTicket = new MarkingTicket(GridCell.FromPosition(terrainPosition));
				}
			}
		}
		else
		{
			CameraControl.GlobalBlocker.SetBlock(false);

			Marking = false;

			if (mMarkingTicket != null)
			{
				mMarkingTicket.Dispose();
				mMarkingTicket = null;
			}
		}
	}
}
