/*
 * Keeps pets in neighbouring buildings paired by listening to the scene building editor. While a
 * building is moved, gaining a concrete position pairs its pet with the pets of confirmed
 * buildings on its side cells, and losing that position unpairs them. When edit mode ends,
 * UpdatePairing rebuilds every pairing. It groups pet buildings by pet entity and pairs touching
 * buildings of the same entity. DispatchPairing then pairs their pets and unpairs every other
 * viewed pet.
 */
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Data;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game
{
    public class PetPairingManager : MonoBehaviour
    {
        protected static PetPairingManager mono;

        public static PetPairingManager Mono { get { if (mono == null) { mono = Services.Get<PetPairingManager>(); } return mono; } }

        void Awake()
        {
            Services.Bind<PetPairingManager>().ToConstant(this);
        }

        // Use this for initialization
        void Start()
        {
            var buildingService = Services.Get<INewSceneBuildingEditor>();
            SceneBuildingEditorWatch.InEditMode(buildingService, OnEditModeChange);
            SceneBuildingEditorWatch.BuildingMover(buildingService, OnMoveChanged, false);
        }

        /// <summary>
        /// Runs when the editor's mover changes, and attaches the position handlers to each new
        /// non-null mover.
        /// </summary>
        private void OnMoveChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var editor = sender as INewSceneBuildingEditor;
            var mover = editor.BuildingMover;
            if (mover == null)
                return;
            mover.LostConcretePosition += OnLostConcretePosition;
            mover.ObtainedConcretePosition += OnObtainedConcretePosition;
        }

        private void OnObtainedConcretePosition(IPlacingBuilding x)
        {
            // The pet in concern is the pet on the moving building, or else the pet of the
            // building now being built. With neither, there is nothing to pair.
            var petInConcern = NpcManager.Mono.GetRuntimePet(x);
            if (petInConcern == null)
                petInConcern = BuildService.Active.RuntimePet;

            if (petInConcern == null)
                return;

            var cellsOnSides = x.BuildingMovementResult.CellsOnSides;
            // A set, so a neighbour touching several side cells adds its pet only once. Example:
            // side cells touching buildings with pets A and B give the list A, B, then the pet in
            // concern.
            HashSet<RuntimeNpc> pets = HashSetPool<RuntimeNpc>.Lazy.Get();
            foreach (var placingBuilding in cellsOnSides)
            {
                var building = GridCellManager.Mono.confirmedBuildings.TryGet(placingBuilding);
                if (building == null)
                    continue;
                var runtimePet = NpcManager.Mono.GetRuntimePet(building);
                if (runtimePet == null)
                    continue;
                pets.Add(runtimePet);
            }

            if (pets.Count == 0)
                return;
            //when there is a pet, pair with all its surroundings
            DynamicArray<RuntimeNpc> unpairPets = new DynamicArray<RuntimeNpc>();
            unpairPets.AddRange(pets);
            unpairPets.Add(petInConcern);

            // When a movement ticket is pending, the pairing waits for the ticket's Always
            // callback, so it runs whether the ticket resolves or fails.
            if (x.PlacingWrapper.movementTicket == null)
                NPCBehaviorManager.Mono.PairPets(unpairPets);
            else
                x.PlacingWrapper.movementTicket.Always(()=>NPCBehaviorManager.Mono.PairPets(unpairPets));

            HashSetPool<RuntimeNpc>.Lazy.Return(pets);
        }

        void OnLostConcretePosition(IPlacingBuilding x)
        {
            // Same gathering as OnObtainedConcretePosition, but the pets are unpaired at once,
            // without waiting on a movement ticket.
            var petInConcern = NpcManager.Mono.GetRuntimePet(x);
            if (petInConcern == null)
                petInConcern = BuildService.Active.RuntimePet;

            if (petInConcern == null)
                return;
            var cellsOnSides = x.BuildingMovementResult.CellsOnSides;
            HashSet<RuntimeNpc> pets = HashSetPool<RuntimeNpc>.Lazy.Get();
            foreach (var placingBuilding in cellsOnSides)
            {
                var building = GridCellManager.Mono.confirmedBuildings.TryGet(placingBuilding);
                if (building == null)
                    continue;
                var runtimePet = NpcManager.Mono.GetRuntimePet(building);
                if (runtimePet == null)
                    continue;
                pets.Add(runtimePet);
            }

            if (pets.Count == 0)
                return;
            //when the position is lost, unpair with all its surroundings
            DynamicArray<RuntimeNpc> unpairPets = new DynamicArray<RuntimeNpc>();
            unpairPets.AddRange(pets);
            unpairPets.Add(petInConcern);
            NPCBehaviorManager.Mono.UnpairPets(unpairPets);

            DynamicArray<RuntimeNpc>.Lazy.Return(ref unpairPets);
            HashSetPool<RuntimeNpc>.Lazy.Return(pets);
        }

        void OnEditModeChange(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only leaving edit mode triggers a full recompute.
            if ((sender as INewSceneBuildingEditor).InEditMode)
                return;
            UpdatePairing();
        }

        /// <summary>
        /// when we stopped edit mode, we already placed the building, then update the pet groups of adjacent buildings
        /// </summary>
        public void UpdatePairing()
        {
            // Phase one lists the building of each pet under its pet entity. The building is
            // resolved through the active player's city, and a pet whose construction has no
            // placing building adds nothing. Every list comes from a pool.
            DynamicArray<DynamicArray<IPlacingBuilding>> petGroupBuildings = DynamicArray<DynamicArray<IPlacingBuilding>>.Lazy.Get();

            Dictionary<PetEntity, DynamicArray<IPlacingBuilding>> buildings =
            new Dictionary<PetEntity, DynamicArray<IPlacingBuilding>>();
            var npcManager = NpcManager.Mono;
            foreach (var petNpc in npcManager.GetRuntimePets())
            {
                var pet = petNpc as RuntimePet;
                var entity = pet.model.PetEntity;
                if (!buildings.ContainsKey(entity))
                {
                    buildings.Add(entity, DynamicArray<IPlacingBuilding>.Lazy.Get());
                }

                var building = pet.model.buildingID;
                var constructionByID = GameService.ActivePlayer.City.Entity.GetConstructionByID(building);
                var placingBuilding = constructionByID.GetPlacingBuilding();
                if (placingBuilding != null)
                    buildings[entity].Add(placingBuilding);
            }

            HashSet<IPlacingBuilding> usedPlacingBuildings = HashSetPool<IPlacingBuilding>.Lazy.Get();

            foreach (var keyValuePair in buildings)
            {
                var pet_buildings = keyValuePair.Value;
                // A pet entity needs at least two buildings to form a pair.
                if (pet_buildings.Count < 2)
                    continue;

                // Pairing takes the first fit: each building joins at most one pair, with the
                // first unused neighbour of the same pet entity that NearAndAlligned accepts.
                // Example: for same-entity buildings A, B, C in a row, A pairs with B, and C stays
                // alone because B is already used.
                for (int i = 0; i < pet_buildings.Count; i++)
                {
                    var placingBuilding = pet_buildings[i];
                    if (usedPlacingBuildings.Contains(placingBuilding))
                        continue;

                    var placingBuildingCells = placingBuilding.BuildingMovementResult.CellsOnSides;
                    for (int j = 0; j < placingBuildingCells.Count; j++)
                    {
                        var neighbour = GridCellManager.Mono.confirmedBuildings.TryGet(placingBuildingCells[j]);
                        if (neighbour == null)
                            continue;
                        
                        if (usedPlacingBuildings.Contains(neighbour))
                            continue;

                        if (!pet_buildings.Contains(neighbour))
                            continue;

                        if (NearAndAlligned(neighbour, placingBuilding))
                        {
                            DynamicArray<IPlacingBuilding> pairBuilding = new DynamicArray<IPlacingBuilding>()
                            {
                                placingBuilding, 
                                neighbour
                            };
                            petGroupBuildings.Add(pairBuilding);
                            usedPlacingBuildings.Add(placingBuilding);
                            usedPlacingBuildings.Add(neighbour);
                            break;
                        }
                    }
                }
            }

            HashSetPool<IPlacingBuilding>.Lazy.Return(usedPlacingBuildings);

            foreach (var keyValuePair in buildings)
            {
                var pet_buildings = keyValuePair.Value;
                if (pet_buildings != null)
                    DynamicArray<IPlacingBuilding>.Lazy.Return(pet_buildings);
            }

            buildings.Clear();

            // DispatchPairing returns each inner pair list to the pool, and the outer array is
            // returned after it.
            DispatchPairing(petGroupBuildings);

            DynamicArray<DynamicArray<IPlacingBuilding>>.Lazy.Return(ref petGroupBuildings);
        }

        /// <summary>
        /// Only pets with a view take part. Each building pair gathers every viewed pet whose
        /// building ID matches either building, and those pets are paired together. Afterwards
        /// every viewed pet left out of all pairs is unpaired.
        /// </summary>
        void DispatchPairing(DynamicArray<DynamicArray<IPlacingBuilding>> petGroupBuildings)
        {
            HashSet<RuntimeNpc> pairedPets = HashSetPool<RuntimeNpc>.Lazy.Get();

            DynamicArray<RuntimeNpc> allPets = DynamicArray<RuntimeNpc>.Lazy.Get();
            allPets.AddRange(NpcManager.Mono.GetRuntimePets().Where(x=>x.HasView));

            for (int i = 0; i < petGroupBuildings.size; i++)
            {
                var pairBuildings = petGroupBuildings.array[i];

                DynamicArray<RuntimeNpc> pairPets = new DynamicArray<RuntimeNpc>();

                for (int j = 0; j < pairBuildings.size;j++)
                {
                    var pairBuilding = pairBuildings.array[j];
                    for (int k = 0; k < allPets.size;k++)
                    {
                        var pet = allPets.array[k] as RuntimePet;
                        if (pet == null)
                            continue;
                        if (pet.model.buildingID == pairBuilding.PlayerBuildingEntity.ID)
                        {
                            pairedPets.Add(pet);
                            pairPets.Add(pet);
                        }
                    }
                }

                NPCBehaviorManager.Mono.PairPets(pairPets);
                DynamicArray<IPlacingBuilding>.Lazy.Return(pairBuildings);
            }

            for (int i = 0; i < allPets.size; i++)
            {
                var pet = allPets.array[i];
                if (!pairedPets.Contains(pet))
                {
                    NPCBehaviorManager.Mono.Unpair(pet);
                }
            }

            HashSetPool<RuntimeNpc>.Lazy.Return(ref pairedPets);
            DynamicArray<RuntimeNpc>.Lazy.Return(ref allPets);
        }

        /// <summary>
        /// True when some side cell of placing1 is occupied by placing2. The test looks only in
        /// that direction, and a null on either side gives false.
        /// </summary>
        bool NearAndAlligned(IPlacingBuilding placing1, IPlacingBuilding placing2)
        {
            if (placing1 == null || placing2 == null)
                return false;

            var cells = placing1.BuildingMovementResult.CellsOnSides;
            for (int i = 0; i < cells.Count;i++)
            {
                var cell = cells[i];
                if (placing2.BuildingMovementResult.OccupiedCells.Contains(cell))
                    return true;
            }

            return false;
        }
    }
}
