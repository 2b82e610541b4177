using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using System.Linq;
using BRARIMEX;
using BRARIMEX.Reactive;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using UnityEngine.Rendering;
using System.ComponentModel;
using CityBuilder.Roads;
using System.Reactive.Disposables;
using CityBuilder.Building.Editing;

namespace CityBuilder.Managers
{
    [RequireEditor(typeof(GridManager))]
    public class GridManager: MonoBehaviour, INotifyPropertyChanged
    {
		const int GridAssetDefaultSize = 10;

        /// <summary>
        /// Shared copies of cellSize and gridwidth, overwritten in Awake. Anything that reads them
        /// before then gets 5 and 10.
        /// </summary>
        public static int CellSize = 5;
        public static int Gridwidth = 10;

		public int cellSize;
		public int gridwidth = 20;

		public GameObject errorAsset;
		public int errorAssetSize;

        private ReactiveProxy _reactiveMediator;

		/// <summary>
		/// Handlers are attached to the mediator, which exists only after Awake. Adding one earlier
		/// would hit a null mediator.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { _reactiveMediator.PropertyChanged += value; }
			remove { _reactiveMediator.PropertyChanged -= value; }
		}

		#region Properties

		/// <summary>
		/// A real-time bool that represents whether there are cells in the grid with errors (i.e. other buildings
		/// on top of them).
		/// </summary>
		public bool ErrorsInGrid
		{
			get { return _errorsInGrid; }
			// The name string must match the property, or listeners won't see the change.
			private set { _reactiveMediator.SetProperty(ref _errorsInGrid, value, "ErrorsInGrid"); }
		}

		public UnityEngine.Vector3 GridOrigin { get; private set; }

        [SerializeField]
		private bool _stickToGrid;

		public bool StickToGrid
		{
			get { return _stickToGrid; }
			private set { _stickToGrid = value; }
		}

		#endregion Properties

        #region Member variables

		public GameObject gridAsset;

		SceneRoadBuilder _roadBuilder;

		[ViewField]
		public GridCellManager gridCellWatcher;

        [ViewField]
		private bool _errorsInGrid;

		readonly SerialDisposable _placementConflict = new SerialDisposable();
		readonly SerialDisposable _slopeConflict = new SerialDisposable();

        #endregion Member variables

        #region MonoBehaviour static interface

        void Awake()
		{
            CellSize = cellSize;
            Gridwidth = gridwidth;

			// Must come before the ErrorsInGrid assignment below, since that setter goes through
			// the mediator.
			_reactiveMediator = new ReactiveProxy(this);

			GridOrigin = transform.position;
			// Bound in Awake so other components can fetch it in their Start.
			Services.Bind<GridManager>().ToConstant(this);
            
			ErrorsInGrid = false;
		}

		void Start()
		{
			_roadBuilder = Services.Get<SceneRoadBuilder>();
			
			SceneBuildingEditorWatch.InEditMode(Services.Get<INewSceneBuildingEditor>(), (source, args) =>
			{
				var editor = source as INewSceneBuildingEditor;

				//When we leave a building edit mode, clear our highlight ticket
				if (!editor.InEditMode)
					_placementConflict.Disposable = null;
			});

			//Every time the conflicting cells of the grid cells watcher change, we should update the grid errors.
			gridCellWatcher = Services.Get<GridCellManager>();

			GridCellManagerExtensions.ConflictingCells(gridCellWatcher, OnConflictingCellsChanged);
		}

		void OnConflictingCellsChanged(object source, PropertyChangedEventArgs args)
		{
			var watcher = source as GridCellManager;
			var conflictingCells = watcher.ConflictingCells;

			//If there are no conflicting cells, we are done
			if (conflictingCells.Count == 0)
			{
				ErrorsInGrid = false;
				// Assigning to the SerialDisposable disposes the previous ticket, which removes
				// the earlier highlight.
				_placementConflict.Disposable = null;
			}
			else
			{
				ErrorsInGrid = true;
				// Each change builds a fresh ticket. Storing it below disposes the one it
				// replaces.
				var ticket = new GridHighlightTicket();

				ticket.AddCells(conflictingCells, GridHighlightType.Error, GridErrorHeightFunction);

				//Add a small amount to the height of the grid error. This just makes sure that when it is displayed, 
				//it isn't blocked or 'z-fighting' with anything behind it, where it needs to be seen.
                ticket.highlighters.Values.ToList().ForEach(item =>
                {
                    //Unparent the gameobject so it isn't inheriting the local transform, and move it up a bit.
                    item.GameObject.transform.parent = null;
                    item.GameObject.transform.position += Vector3.up * 0.01f;
                });

				//Store the ticket so we can close it when we leave the building editor
				_placementConflict.Disposable = ticket;
			}
		}

		/// <summary>
		/// The root height of an edited building wins over a confirmed one. With neither, the
		/// terrain height at the cell centre is used.
		/// </summary>
		float GridErrorHeightFunction(GridCell cell)
		{
			IPlacingBuilding placingBuilding = gridCellWatcher.editedBuildings.TryGet(cell);

			if (placingBuilding == null)
				placingBuilding = gridCellWatcher.confirmedBuildings.TryGet(cell);

			if (placingBuilding != null)
			{
				return placingBuilding.PlacingWrapper.RootGameObject.transform.position.y;
			}

			return TerrainManager.StaticHeight(cell.Center, true);
		}

        void BuildGrid()
        {
            var mGridAsset = Instantiate(gridAsset);
            mGridAsset.transform.parent = transform;

			// Integer division: a gridwidth of 20 over the asset size of 10 scales the mesh by 2.
			int scale = gridwidth / GridAssetDefaultSize;

			mGridAsset.transform.localScale = new Vector3(scale, 1, scale);

			var mMeshRenderer = mGridAsset.GetComponent<MeshRenderer>();
			if(mMeshRenderer != null)
			{
				// Each call adds another edit-mode subscription.
				SceneBuildingEditorWatch.InEditMode(Services.Get<INewSceneBuildingEditor>(), (source, args) =>
				{
					var editor = source as INewSceneBuildingEditor;

					//Show the grid only while in a building editor
					mMeshRenderer.enabled = editor.InEditMode;
				});
			}

			Renderer mRenderer = mGridAsset.GetComponent<Renderer>();
			if (mRenderer != null)
			{
				// Scale 2 times 10 over a cellSize of 5 repeats the texture 4 times. cellSize must
				// not be zero.
				int uvScale = scale * GridAssetDefaultSize / cellSize;
				mRenderer.material.mainTextureScale = new Vector2(uvScale, uvScale);
			}

			// With gridwidth 20, the local position is (10, 0, 10).
			mGridAsset.transform.localPosition = new Vector3(gridwidth / 2f, 0, gridwidth / 2f);
        }
        #endregion

		#region Road banking

		public float maxAllowedSteepness = 3f;

		#endregion
    }
}
