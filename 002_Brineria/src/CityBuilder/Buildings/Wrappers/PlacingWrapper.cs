using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.Components;
using Brineria.Game.UI;
using BRARIMEX;
using BRARIMEX.Reactive;
using CityBuilder.Buildings.Data;
using Promises;
using Scripts.Buildings.Editing;
using UnityEngine;

namespace CityBuilder.Buildings.Wrappers
{
	/// <summary>
	/// The scene view of one placed building: its root and model game objects, its assembled
	/// floors and decor (complexBuilding), its construction site (constructionProcessor) and its
	/// lighting, and on the root of any but a road the control a player taps (UIBuildingControl).
	/// The root follows the building's placement, tweened unless movement is dragged or blocked.
	/// </summary>
	public class PlacingWrapper : ReactiveObject
	{
		public static readonly string RootGameObjectProperty = "RootGameObject";
		public static readonly string BuildingModelGameObjectProperty = "BuildingModelGameObject";

		/// <summary>
		/// Seconds a tweened move or turn of the building takes.
		/// </summary>
		public const float MovementTime = 0.2f;

		public static event Action<PlacingWrapper> BuildingOpened;
		public static event Action<PlacingWrapper> BuildingClosed;
		public static event Action<PlacingWrapper> BuildingConstructionFinished;
		public static event Action<PlacingWrapper> DecorUpdated;
		public static event Action<PlacingWrapper> RoadOpened;

		/// <summary>
		/// Raised when a building's model has loaded; the flag tells whether the building is open.
		/// </summary>
		public static event Action<PlacingWrapper, bool> BuildingLoaded;

		public readonly IPlacingBuilding placingBuilding;
		public readonly ComplexBuilding complexBuilding;
		public readonly ObjectWithBounds objectWithBounds;
		public readonly ConstructionProcessor constructionProcessor;
		public readonly List<Collider> buildingColliders = new List<Collider>();
		public GameObject navMeshObstacleGameObject;

		public ICancelablePromise movementTicket;
		public ICancelablePromise rotationTicket;
		public IPromise buildingHidingAnimation;

		/// <summary>
		/// While set, the root jumps to the building's placement instead of tweening.
		/// </summary>
		public bool blockMovementTween;

		protected GameObject rootGameObject;
		protected GameObject buildingModelGameObject;
		protected BuildingModeMover.MovementMode movementMode = BuildingModeMover.MovementMode.Tap;
		protected IPromise assembly;
		protected readonly List<ISpawnPoint> petSpawnPoints = new List<ISpawnPoint>();
		protected bool contractAnimation;
		protected bool contractReadyAnimation;
		protected bool blinking;
		protected bool feedChild;

		public PlacingWrapper(IPlacingBuilding placingBuilding)
		{
			this.placingBuilding = placingBuilding;
			var entity = placingBuilding.BuildingEntity;

			var root = new GameObject(entity != null ? entity.Name : "Building");
			var model = new GameObject("Model");
			model.transform.parent = root.transform;
			model.transform.localPosition = Vector3.zero;
			RootGameObject = root;
			BuildingModelGameObject = model;

			root.transform.position = placingBuilding.PlacementPivotPoint;
			root.transform.eulerAngles = placingBuilding.EulerRotation;

			objectWithBounds = new ObjectWithBounds(model);
			PlacingLighting = new PlacingLighting(this);
			if (entity != null)
				complexBuilding = ComplexBuildingFactory.Create(entity.buildingConstructionType, this);
			constructionProcessor = new ConstructionProcessor(root, placingBuilding);

			placingBuilding.PropertyChanged += OnPlacingPropertyChanged;

			if (placingBuilding is IPlacingRoad) return;
			var control = root.AddComponent<UIBuildingControl>();
			control.ViewMode = GameViewMode.Main;
			control.Init(this);
		}

		public GameObject RootGameObject
		{
			get { return rootGameObject; }
			protected set { SetProperty(ref rootGameObject, value, RootGameObjectProperty); }
		}

		public GameObject BuildingModelGameObject
		{
			get { return buildingModelGameObject; }
			protected set { SetProperty(ref buildingModelGameObject, value, BuildingModelGameObjectProperty); }
		}

		public PlacingLighting PlacingLighting { get; protected set; }

		public bool IsLoaded { get; protected set; }

		/// <summary>
		/// The number of floors the model shows; null before it is assembled.
		/// </summary>
		public int? ViewFloors { get; protected set; }

		public bool PlayingConstructionAnimation { get; protected set; }

		public void SetMovementMode(BuildingModeMover.MovementMode mode)
		{
			movementMode = mode;
		}

		protected void OnPlacingPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (rootGameObject == null) return;
			var transform = rootGameObject.transform;
			bool jump = blockMovementTween || movementMode == BuildingModeMover.MovementMode.Drag;

			if (args.PropertyName == PlacingBuilding.PlacementPivotPointProperty)
			{
				if (movementTicket != null) movementTicket.TryCancel();
				movementTicket = null;
				if (jump)
					transform.position = placingBuilding.PlacementPivotPoint;
				else
					movementTicket = transform.LinearSmoothMove(transform.position, placingBuilding.PlacementPivotPoint, MovementTime);
			}
			else if (args.PropertyName == PlacingBuilding.EulerRotationProperty)
			{
				if (rotationTicket != null) rotationTicket.TryCancel();
				rotationTicket = null;
				var rotation = Quaternion.Euler(placingBuilding.EulerRotation);
				if (jump)
					transform.rotation = rotation;
				else
					rotationTicket = transform.LinearSmoothRotate(transform.rotation, rotation, MovementTime);
			}
		}

		public BuildingRequest CreateRequest()
		{
			return NewRequest(ViewFloors.GetValueOrDefault());
		}

		protected BuildingRequest NewRequest(int floors)
		{
			return new BuildingRequest
			{
				Wrapper = this,
				complexBuilding = complexBuilding,
				buildingEntity = placingBuilding.BuildingEntity,
				floors = floors,
			};
		}

		/// <summary>
		/// Loads the model as the saved building has it; raises BuildingLoaded when done.
		/// </summary>
		public IPromise Load(PlayerBuilding playerBuilding)
		{
			if (complexBuilding == null)
				return Finish(playerBuilding);
			return complexBuilding.Load(NewRequest(playerBuilding.Floors)).Then(() => Finish(playerBuilding));
		}

		protected IPromise Finish(PlayerBuilding playerBuilding)
		{
			ViewFloors = playerBuilding.Floors;
			UpdateColliders();
			IsLoaded = true;
			var handler = BuildingLoaded;
			if (handler != null) handler(this, playerBuilding.IsOpen);
			return Defer.Resolve();
		}

		public IEnumerator LoadBuilding(PlayerBuilding playerBuilding)
		{
			yield return Load(playerBuilding);
		}

		/// <summary>
		/// Shows the building as it is placed now, with its current floors; bounces it when asked.
		/// </summary>
		public IPromise SpawnDefault(bool bounce)
		{
			var playerBuilding = placingBuilding.PlayerBuildingEntity;
			return Load(playerBuilding).ThenPerformAction(() =>
			{
				if (bounce) Bounce();
			});
		}

		/// <summary>
		/// Builds the model with this many floors and random decor (positive decor only when
		/// keepOnlyPositive).
		/// </summary>
		public IPromise AssembleRandom(int floors, bool keepOnlyPositive = false)
		{
			if (complexBuilding == null)
				return Defer.Resolve();
			var request = NewRequest(floors);
			return complexBuilding.AssembleRandom(request).ThenPerformAction(() =>
			{
				ViewFloors = floors;
				if (keepOnlyPositive)
					complexBuilding.FillPersistentDecorSlots();
				UpdateColliders();
				IsLoaded = true;
			});
		}

		/// <summary>
		/// Changes the model to this many floors once the assembly before it is done.
		/// </summary>
		public IPromise AssembleToQueue(int floors, bool animate, bool assignDecor)
		{
			IPromise previous = assembly ?? Defer.Resolve();
			assembly = previous.Then(() =>
			{
				if (complexBuilding == null) return Defer.Resolve();
				return complexBuilding.Change(NewRequest(floors)).ThenPerformAction(() =>
				{
					ViewFloors = floors;
					if (assignDecor)
						complexBuilding.FillPersistentDecorSlots(animate);
					UpdateColliders();
				});
			});
			return assembly;
		}

		public void Execute(BuildingOperationRequest request)
		{
			NewExecutor(request).AsPromise();
		}

		/// <summary>
		/// Carries out a building operation: construction site, floors, decor, base construction
		/// and opening, as the request asks, then calls its callback.
		/// </summary>
		public IEnumerator NewExecutor(BuildingOperationRequest request)
		{
			if (request.RemoveDefault && complexBuilding != null)
				complexBuilding.ClearAllDecor(request.AnimateDecor);

			if (request.TriggerConstruction)
			{
				PlayingConstructionAnimation = !request.DontAnimateConstruction;
				yield return constructionProcessor.StartConstructionSite();
			}

			if (request.Floors > 0)
				yield return AssembleToQueue(request.Floors, request.AnimateFloors, request.AssignDecor);

			if (request.BaseConstruction)
				yield return BuildBaseConstruction();

			PlayingConstructionAnimation = false;

			if (request.Open)
				DispatchBuildingOpened();

			if (request.Callback != null)
				request.Callback(this);
		}

		public IEnumerator BuildBaseConstruction()
		{
			PlayingConstructionAnimation = true;
			yield return constructionProcessor.StartConstructionSite();
			PlayingConstructionAnimation = false;
		}

		public IEnumerator OnBuildingConstructionFinished()
		{
			yield return constructionProcessor.RemoveConstruction();
			UpdateColliders();
			var handler = BuildingConstructionFinished;
			if (handler != null) handler(this);
		}

		/// <summary>
		/// A building bought without build time opens at once: there is no construction site to
		/// take down, only the opened event and the opening flow.
		/// </summary>
		public IEnumerator OnBuildingConstructionOpen(CurrencyType currency)
		{
			UpdateColliders();
			DispatchBuildingOpened();
			LaunchOpenConstructionFlow();
			yield break;
		}

		/// <summary>
		/// Starts the opening flow of buildings that have one.
		/// </summary>
		public void LaunchOpenConstructionFlow()
		{
			var entity = placingBuilding.BuildingEntity;
			if (entity == null || !BuildingOpeningFlowService.IsFlowBuilding(entity)) return;
			BuildingOpeningFlowService.Create(entity);
			BuildingOpeningFlowService.InitializeFlow().AsPromise();
		}

		public void DispatchBuildingOpened()
		{
			var handler = BuildingOpened;
			if (handler != null) handler(this);
			if (placingBuilding is IPlacingRoad)
			{
				var roadHandler = RoadOpened;
				if (roadHandler != null) roadHandler(this);
			}
		}

		public void DispatchBuildingClosed()
		{
			var handler = BuildingClosed;
			if (handler != null) handler(this);
		}

		public void DispatchDecorUpdated()
		{
			var handler = DecorUpdated;
			if (handler != null) handler(this);
		}

		/// <summary>
		/// Registers the building's pet spawn points anew.
		/// </summary>
		public void UpdatePetSpawnPoints()
		{
			for (int i = 0; i < petSpawnPoints.Count; i++)
				SpawnPointManager.Mono.Unregister(petSpawnPoints[i]);
			petSpawnPoints.Clear();
			if (complexBuilding == null) return;
			complexBuilding.FillSpawnPoints(petSpawnPoints);
			for (int i = 0; i < petSpawnPoints.Count; i++)
				SpawnPointManager.Mono.Register(petSpawnPoints[i]);
		}

		protected void UpdateColliders()
		{
			buildingColliders.Clear();
			if (complexBuilding != null)
				buildingColliders.AddRange(complexBuilding.Colliders);
			buildingColliders.AddRange(constructionProcessor.constructionColliders);
		}

		public void ClearAnimationQueue()
		{
			contractReadyAnimation = false;
		}

		public void PlayContractAnimation()
		{
			contractAnimation = true;
			contractReadyAnimation = false;
		}

		public void StopContractAnimation()
		{
			contractAnimation = false;
			contractReadyAnimation = false;
		}

		public void PlayContractReadyAnimation()
		{
			contractReadyAnimation = true;
		}

		public void PlayFeedChild(bool value)
		{
			feedChild = value;
		}

		public void SetBlinking(bool value)
		{
			if (blinking == value || rootGameObject == null) return;
			blinking = value;
			if (value)
				HighlightService.Highlight(rootGameObject, Color.white, true);
			else
				HighlightService.HighlightOff(rootGameObject);
		}

		/// <summary>
		/// A short squash of the model; a strong tap squashes it more.
		/// </summary>
		public void PlayTapEffect(bool strong = false)
		{
			Squash(strong ? 0.85f : 0.93f);
		}

		public void Bounce()
		{
			Squash(1.1f);
		}

		protected void Squash(float scale)
		{
			if (buildingModelGameObject == null) return;
			var transform = buildingModelGameObject.transform;
			var normal = Vector3.one;
			var squashed = new Vector3(normal.x, normal.y * scale, normal.z);
			transform.LinearSmoothScale(normal, squashed, MovementTime * 0.5f)
				.Done(() => transform.LinearSmoothScale(squashed, normal, MovementTime * 0.5f));
		}

		/// <summary>
		/// The model drops from above onto its place.
		/// </summary>
		public void PlayDropAnimation()
		{
			if (buildingModelGameObject == null) return;
			var transform = buildingModelGameObject.transform;
			transform.LinearSmoothMove(Vector3.up * 5f, Vector3.zero, MovementTime * 2f).Done(Bounce);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (!disposing) return;
			placingBuilding.PropertyChanged -= OnPlacingPropertyChanged;
			if (movementTicket != null) movementTicket.TryCancel();
			if (rotationTicket != null) rotationTicket.TryCancel();
			for (int i = 0; i < petSpawnPoints.Count; i++)
				SpawnPointManager.Mono.Unregister(petSpawnPoints[i]);
			petSpawnPoints.Clear();
			if (rootGameObject != null)
				UnityEngine.Object.Destroy(rootGameObject);
		}
	}
}
