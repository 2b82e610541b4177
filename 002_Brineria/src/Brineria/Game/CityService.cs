/*
 * Helps the player get a missing city resource. A cached ResourceFinder searches for a way to
 * cover the shortfall, and the result goes into the build-construction resource intent. Then
 * either the store window focuses the building to build, or the camera flies to an existing
 * building to open or upgrade it and shows its icon help once the motion ends.
 */
using System;
using UnityEngine;
using Brineria.Game.Finders;
using Brineria.UI;
using Promises;

namespace Brineria.Game
{
	public class CityService
	{
		/// <summary>
		/// Created on first use and reused afterwards, with its City refreshed on each call.
		/// </summary>
		protected static ResourceFinder resourceFinder;

		public static Player Player
		{
			get { return GameService.ActivePlayer; }
		}

		public static void LackCityResource(CityResourceType resourceType, int requireFree)
		{
			if (resourceFinder == null)
			{
				resourceFinder = new ResourceFinder(Player.City)
				{
					GameBuildings = GameData.Buildings
				};
			}
			else
			{
				resourceFinder.City = Player.City;
			}
			// Shortfall is the required free amount minus the current free amount; e.g. needing 10
			// with 4 free gives 6.
			int loss = requireFree - Player.City.Free.GetValue(resourceType);
			ResourceFindEntry entry = resourceFinder.Find(resourceType, loss);

			if (entry == null)
			{
				Debug.Log(string.Format("CityService: Fail to find resource: {0}", resourceType));
				return;
			}

			CityResourceIntent intent = IntentService.BuildConstruction.Resources;
			// Cleared before refilling so nothing from an earlier request remains.
			intent.Clear();
			intent.RequireType = resourceType;
			intent.RequireCount = requireFree;
			intent.Find = entry;

			Debug.Log(string.Format("{0} {1} to receive {2}", entry.action, entry.building.GetNameWithID(), resourceType));

			var constructionsWindow = WindowService.StoreUI;
			switch (entry.action)
			{
				case ResourceFinder.DoAction.Build:
					{
						// The window is focused only if it found the building.
						if (constructionsWindow.FocusConstruction(entry.building.ID))
							constructionsWindow.Focus();
						break;
					}
				case ResourceFinder.DoAction.Open:
				case ResourceFinder.DoAction.Upgrade:
					{
						constructionsWindow.Close();
						CityBuilder.Buildings.Data.IPlacingBuilding building = BuildService.FindObject(entry.playerBuilding);
						if (building != null)
						{
							CameraControl.Mono.FocusToConstructionByZone(building, 0.5f, 1);
							var ctrl = building.BuildingIconManager;
							if(ctrl)
								CameraControl.Mono.WaitForMotionComplete().ThenPerformAction(ctrl.Help);
						}
						break;
					}
				default:
					// Any other action is logged as an exception, not thrown.
					Debug.LogException(new ArgumentOutOfRangeException("action", entry.action, string.Empty));
					break;
			}
		}
	}
}
