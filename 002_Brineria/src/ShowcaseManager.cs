/*
 * A lazily created singleton that clears the city for a pet cutscene and puts it back afterwards.
 * Activating fades the buildings, hides their hover icons and deactivates the currently active
 * NPCs. It then raises the hidden-HUD ticket and requests the cutscene asset, which
 * OnReferenceUpdate instantiates before playing its Cutscene. Deactivating reverses each step and
 * destroys the instance. Each direction first waits for the other's pending promise, so quick
 * toggles run in order.
 */
using CinemaDirector;
using CityBuilder.Managers;
using Brineria.Game;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.ResourceSystem;
using Promises;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;
using UnityEngine;

public class ShowcaseManager : Reference
{
	public string path = "cut_scenes/pet_showcase/Pets_cutscene";

	protected static ShowcaseManager mono;

	public GameObject cutscenePrefab;

	public List<RuntimeNpc> activeNpcs;

	private Brineria.Tickets.Ticket.Lazy hudVisibility;

	private const int SkipEvery = 10;

	public bool isActive;

	/// <summary>
	/// The lazy HUD ticket is created once and afterwards only switched on and off.
	/// </summary>
	public ShowcaseManager()
	{
		hudVisibility = GameTickets.NotVisibleHUD.GetLazy();
	}

	public static ShowcaseManager Mono
	{
		get { return mono ?? (mono = new ShowcaseManager()); }
	}

	private IPromise startScene;
	private IPromise stopScene;

	public void SetActive(bool state)
	{
		isActive = state;
		if (state)
		{
			startScene = SetActiveAsync().AsPromise();
		}
		else
		{
			stopScene = SetInactiveAsync().AsPromise();
		}
	}

	private IEnumerator SetInactiveAsync()
	{
		if (startScene != null && startScene.IsPending())
		{
			yield return startScene;
		}

		var manager = Services.Get<BuildingDisplayer>();
		for (int i = 0; i < manager.placedWrappers.Count; i++)
		{
			var item = manager.placedWrappers[i];
			item.placingBuilding.BuildingIconManager.hoverControl.SetVisible(true);
			AlphaComponent.Begin(item.RootGameObject, 1, 0.5f);
			// Yields after item 0 and after every tenth item, spreading the work over frames: 25
			// buildings take three yields.
			if (i % SkipEvery == 0)
			{
				yield return null;
			}
		}


		// Only NPCs captured at activation are re-enabled, so NPCs that were already inactive then
		// stay inactive.
		if (!activeNpcs.IsNullOrEmpty())
		{
			for (int i = 0; i < activeNpcs.Count; i++)
			{
				var item = activeNpcs[i];
				item.GameObject.SetActive(true);
				if (i % SkipEvery == 0)
				{
					yield return null;
				}
			}
		}

		hudVisibility.IsActive = false;
		cutscenePrefab.Destroy(false);
		Active = null;
		yield return null;
	}

	private IEnumerator SetActiveAsync()
	{
		if (stopScene != null && stopScene.IsPending())
		{
			yield return stopScene;
		}

		var manager = Services.Get<BuildingDisplayer>();
		for (int i = 0; i < manager.placedWrappers.Count; i++)
		{
			var item = manager.placedWrappers[i];
			item.placingBuilding.BuildingIconManager.hoverControl.SetVisible(false);
			AlphaComponent.Begin(item.RootGameObject, 0, 0.5f);
			if (i % SkipEvery == 0)
			{
				yield return null;
			}
		}

		// A snapshot of the NPCs active right now; the stop path relies on this list.
		activeNpcs =
			NpcManager.Mono.runtimeNpcs.Where(x => x.GameObject != null && x.GameObject.activeInHierarchy)
				.ToList();

		if (!activeNpcs.IsNullOrEmpty())
		{
			for (int i = 0; i < activeNpcs.Count; i++)
			{
				var item = activeNpcs[i];
				item.GameObject.SetActive(false);
				if (i % SkipEvery == 0)
				{
					yield return null;
				}
			}
		}

		hudVisibility.IsActive = true;

		Active = GameResources.RequireByUri(AssetUri.Parse(path));
	}

	protected override void OnReferenceUpdate()
	{
		// Ignores reference updates while the showcase is off.
		if (!isActive)
		{
			return;
		}

		var asGameObject = active.AsGameObject();
		if (asGameObject != null)
		{
			// The instance is kept in cutscenePrefab so deactivation can destroy it.
			cutscenePrefab = Object.Instantiate(asGameObject);
			var componentInChildren = cutscenePrefab.GetComponentInChildren<Cutscene>();
			if (componentInChildren != null)
			{
				componentInChildren.Play();
			}
		}
	}
}
