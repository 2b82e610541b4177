/*
 * Keeps one PlacingWrapper view for each IPlacingBuilding shown in the scene. Awake registers the
 * instance with Services, and Start subscribes to the building manager's PlacedBuildings
 * collection. Each IPlacingBuilding in an Add notification gets a new view, which is stored back
 * on the building. Other collection actions are ignored here. A wrapper leaves placedWrappers
 * through RemoveView, or through its own Disposing event when it is raised with disposing true.
 * All lookups are linear scans of placedWrappers that return the first match, or null when there
 * is none.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;
using CityBuilder.Managers;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using Brineria.Game;
using Brineria.Game.AI;

namespace CityBuilder.Managers
{
    [RequireEditor(typeof(BuildingDisplayer))]
    [ExecuteInEditMode]
    public class BuildingDisplayer : MonoBehaviour
    {
        [HideInInspector]
        List<FlowFocusObject> flowObjects;

        /// <summary>
        /// Holds at most one wrapper per placing building, because CreateView refuses a second one.
        /// </summary>
        [ViewField]
        public List<PlacingWrapper> placedWrappers = new List<PlacingWrapper>();

        public BuildingDisplayer()
        {
        }

        public PlacingWrapper GetPlacingWrapper(IPlacingBuilding placingBuilding)
        {
            for (int i = 0; i < placedWrappers.Count; i++)
            {
                if (placedWrappers[i].placingBuilding == placingBuilding)
                {
                    return placedWrappers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on the wrapped building's PlayerBuildingEntity, not on the placing building
        /// itself, so a saved building can find its view.
        /// </summary>
        public PlacingWrapper GetPlacingWrapper(PlayerBuilding playerBuilding)
        {
            for (int i = 0; i < placedWrappers.Count; i++)
            {
                if (placedWrappers[i].placingBuilding.PlayerBuildingEntity == playerBuilding)
                {
                    return placedWrappers[i];
                }
            }
            return null;
        }

        public GameObject GetBuildingGameObject(IPlacingBuilding placingBuilding)
        {
            for (int i = 0; i < placedWrappers.Count; i++)
            {
                if (placedWrappers[i].placingBuilding == placingBuilding)
                {
                    return placedWrappers[i].RootGameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Wrappers without a complexBuilding or without RuntimeDecors are skipped; every decor
        /// GameObject of the others gets the same active state.
        /// </summary>
        [ViewMethod]
        public void DecorSetActive(bool state)
        {
            this.placedWrappers.ForEach(item =>
            {
                if (item.complexBuilding != null && item.complexBuilding.RuntimeDecors != null) 
                {
                    foreach(RuntimeDecor entity in item.complexBuilding.RuntimeDecors)
                    {
                        entity.GameObject.SetActive(state);
                    }
                }
            });
        }

        void Awake()
        {
            // Binding in Awake lets other components find this displayer when their Start runs.
            Services.Bind<BuildingDisplayer>().ToConstant(this);
        }

        void Start()
        {
            // When no building manager is registered, nothing subscribes, so no views are created
            // from collection changes.
            var buildingManager = Services.Get<IBuildingManager>(null);

            if (buildingManager != null)
                buildingManager.PlacedBuildings.OnCollectionChanged += OnPlacingBuildingCollectionChanged;
        }

        void OnPlacingBuildingCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            switch (notifyCollectionChangedEventArgs.Action)
            {
                // Only additions create views here; removals and resets leave placedWrappers
                // unchanged.
                case NotifyCollectionChangedAction.Add:
                    {
                        var newItems = notifyCollectionChangedEventArgs.NewItems;

                        for (int i = 0; i < newItems.Count; i++)
                        {
                            // Items that are not IPlacingBuilding are skipped and get no view.
                            var building = newItems[i] as IPlacingBuilding;
                            if (building != null)
                                building.PlacingWrapper = CreateView(building);
                        }
                        break;
                    }
            }
        }

        public PlacingWrapper CreateView(IPlacingBuilding placingBuilding)
        {
            // Creating a second view for the same building throws rather than replacing the first
            // one.
            if (GetPlacingWrapper(placingBuilding) != null)
            {
                throw new Exception("This PlacingBuilding already has a view");
            }
            var newPlacingWrapper = new PlacingWrapper(placingBuilding);
            placedWrappers.Add(newPlacingWrapper);
            // This handler keeps the list in sync when the wrapper is disposed from elsewhere. A
            // Disposing event with disposing false leaves the wrapper listed.
            newPlacingWrapper.Disposing += (INotifyDispose source, bool disposing) =>
            {
                if (disposing)
                {
                    placedWrappers.Remove(newPlacingWrapper);
                }
            };
            return newPlacingWrapper;
        }

        public void RemoveView(IPlacingBuilding placingBuilding)
        {
            var placeWrapper = GetPlacingWrapper(placingBuilding);
            if (placeWrapper != null)
            {
                // Removing before Dispose means that, if Dispose raises Disposing, the handler's
                // second Remove finds nothing and just returns false.
                placedWrappers.Remove(placeWrapper);

                placeWrapper.Dispose();
            }
            else
            {
                // Removing a building that has no view throws instead of being ignored.
                throw new Exception("Trying to remove unexistant view");
            }
        }
    }
}
