/*
 * Loads a building's construction model once per building ID, derives each module's placement from
 * the model's child transforms, then gives the entity to every waiting callback. GetByID keeps one
 * AsyncLoadingRequest per ID in a static dictionary. Callers for an ID that is already loaded are
 * answered at once, while callers that arrive during loading are queued on the same request. When
 * the resource request fires, FillBuildingModules either loads modules by name when no model is
 * supplied, or parses the model's children and fills in rotation, offset and storey height unless
 * the entity overrides them. BuildingModuleSettings is a serializable holder for per-module data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brineria.ResourceSystem;
using Brineria.UI;
using BRARIMEX;
using BRARIMEX.Data;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game
{
	public static class BuildingModuleParser
	{
		/// <summary>
		/// Entries are added on the first request for an ID and then kept, so later calls reuse the
		/// loaded result.
		/// </summary>
		public static Dictionary<int, AsyncLoadingRequest<BuildingEntity, int>> entityRequests = new Dictionary<int, AsyncLoadingRequest<BuildingEntity, int>>();
		public static void GetByID(int id, Action<BuildingEntity> callback)
		{
			BuildingEntity mEntity = GameData.Buildings.GetByID(id);
			// For an unknown ID, only a log line is written and the callback is never called.
			if (mEntity == null)
			{
				Debug.Log("Building entity not found by id in module parser " + id);
				return;
			}
			AsyncLoadingRequest<BuildingEntity, int> asyncLoadingRequest;
			if (!BuildingModuleParser.entityRequests.ContainsKey(id))
			{
				asyncLoadingRequest = new AsyncLoadingRequest<BuildingEntity, int>();
				BuildingModuleParser.entityRequests.Add(id, asyncLoadingRequest);
			}
			else
			{
				asyncLoadingRequest = BuildingModuleParser.entityRequests[id];
			}
			// An already loaded request calls back synchronously, inside GetByID.
			if (asyncLoadingRequest.loaded)
			{
				callback(asyncLoadingRequest.resource);
				return;
			}
			// Queued before any load starts, so this caller is included when the request
			// completes.
			asyncLoadingRequest.callbacks += callback;
			// The loading flag limits each ID to one resource request, however many callers arrive
			// meanwhile.
			if (!asyncLoadingRequest.loading)
			{
				asyncLoadingRequest.loading = true;
				// The always handler turns the reference into a GameObject, which may be null, and
				// fills the modules. Only after that does it mark the request loaded and run every
				// queued callback.
				Reference.Persistent persistent = new Reference.Persistent
				{
					once = true,
					always = delegate(Reference reference)
					{
						BuildingModuleParser.FillBuildingModules(ResourceExtensions.AsGameObject(reference), mEntity, delegate
						{
							asyncLoadingRequest.resource = mEntity;
							asyncLoadingRequest.loaded = true;
							EventSystemExtensions.Execute<BuildingEntity>(asyncLoadingRequest.callbacks, mEntity);
						});
					}
				};
				// Setting Active to the construction requirement is what ties the handler to the
				// resource load.
				persistent.Active = GameResources.RequireConstruction(mEntity);
			}
		}
		private static void FillBuildingModules(UnityEngine.Object o, BuildingEntity buildingEntity, Action callback)
		{
			// With no model, each distinct adjusted module name is loaded and cached separately.
			// The composite event calls callback once every ticket has finished.
			if (o == null)
			{
				CompositeEvent composite = new CompositeEvent(callback);
				List<string> loadedModules = new List<string>();
				for (int i = 0; i < buildingEntity.buildingModules.Count; i++)
				{
					BuildingModule mModule = buildingEntity.buildingModules[i];
					BuildingModuleParser.AssignEntity(mModule, buildingEntity);
					// Deduplicates by adjusted name. Two modules sharing one name produce one load
					// and one ticket.
					if (!loadedModules.Contains(mModule.AdjustedName(buildingEntity)))
					{
						CompositeEventTicket mTicket = composite.GetTicket();
						loadedModules.Add(mModule.AdjustedName(buildingEntity));
						ObjectLoader.LoadComplexObject(mModule.AdjustedName(buildingEntity), typeof(GameObject), delegate(UnityEngine.Object module)
						{
							LoadedObjectCache.CacheObject(mModule.AdjustedName(buildingEntity), module);
							mTicket.Finished();
						}, JobRetryType.Default);
					}
				}
				// Started only after all tickets exist, so the composite cannot complete before
				// every load is issued.
				composite.StartListening();
				return;
			}
			// A non-GameObject resource casts to null. It is logged, but callback still runs, so
			// the request is still marked loaded.
			GameObject gameObject = o as GameObject;
			for (int j = 0; j < buildingEntity.buildingModules.Count; j++)
			{
				BuildingModule constructionUnit = buildingEntity.buildingModules[j];
				BuildingModuleParser.AssignEntity(constructionUnit, buildingEntity);
			}
			if (gameObject == null)
			{
				Debug.Log(string.Concat(new object[]
				{
					"ERROR: Unable to cast to GameObject ",
					o.name,
					" it's type is ",
					o.GetType()
				}));
				if (callback != null)
				{
					callback();
				}
				return;
			}
			SortedDictionary<Transform, BuildingModule> sortedDictionary = new SortedDictionary<Transform, BuildingModule>(new TransformPositionYComparer());
			string modelName = gameObject.name;
			Transform transform = gameObject.transform;
			ComplexConstructionType buildingConstructionType = buildingEntity.buildingConstructionType;
			for (int k = 0; k < transform.childCount; k++)
			{
				Transform child = transform.GetChild(k);
				string childName = child.name;
				ConstructionUnitTextInfo constructionUnitTextInfo;
				// Children whose names do not parse for this construction type are ignored.
				if (ConstructionUnitTextInfo.TryParse(childName, buildingConstructionType, out constructionUnitTextInfo))
				{
					// The module name joins the model and child names. For example, model M and
					// child C give "M.C".
					BuildingModule buildingModule = new BuildingModule
					{
						name = modelName + "." + childName,
						index = constructionUnitTextInfo.index,
						type = constructionUnitTextInfo.type
					};
					// The entity may replace the parsed module with its own override before it is
					// stored.
					buildingModule = buildingEntity.GetOverride(buildingModule);
					BuildingModuleParser.AssignEntity(buildingModule, buildingEntity);
					// A duplicate key is logged and that child is skipped.
					if (sortedDictionary.ContainsKey(child))
					{
						Debug.Log(string.Concat(new object[]
						{
							"ERROR: Sorted dictionary already contains key ",
							child,
							" of model ",
							gameObject
						}));
						continue;
					}
					sortedDictionary.Add(child, buildingModule);
					// The child GameObject is cached under the module's adjusted name for later
					// lookup.
					LoadedObjectCache.CacheObject(buildingModule.AdjustedName(buildingEntity), child.gameObject);
				}
			}
			// Starts with a null key, so the first sorted entry never gets a height from the loop.
			KeyValuePair<Transform, BuildingModule> previous = new KeyValuePair<Transform, BuildingModule>(null, null);
			using (SortedDictionary<Transform, BuildingModule>.Enumerator enumerator = sortedDictionary.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<Transform, BuildingModule> current = enumerator.Current;
					if (!current.Value.HasOverride(BuidingModuleValue.Rotation))
					{
						// Rotation and offset come from the child's local transform unless
						// overridden. Offset keeps only x and z.
						current.Value.eulerRotation = current.Key.localEulerAngles;
					}
					if (!current.Value.HasOverride(BuidingModuleValue.Offset))
					{
						current.Value.offset = new Vector3(current.Key.localPosition.x, 0f, current.Key.localPosition.z);
					}
					// For storeys, the previous entry's height is the gap in world Y to the
					// current one in comparer order. For example, Y values 0 and 3.5 give a height
					// of 3.5. The last entry gets no height here.
					if (buildingEntity.buildingConstructionType == ComplexConstructionType.Storey && previous.Key != null && !previous.Value.HasOverride(BuidingModuleValue.Height))
					{
						previous.Value.height = current.Key.position.y - previous.Key.position.y;
					}
					previous = current;
				}
			}
			if (callback != null)
			{
				callback();
			}
		}
		private static void AssignEntity(BuildingModule constructionUnit, BuildingEntity buildingEntity)
		{
			BuildingModuleEntity moduleEntity = buildingEntity.GetModuleEntity(constructionUnit);
			if (moduleEntity == null)
			{
				// A missing module entity is logged, but null is still assigned to the module.
				Debug.LogErrorFormat("Module entity is null:'{0}' building:{1}. Re export all modules", new object[]
				{
					constructionUnit.name,
					buildingEntity.ID
				});
			}
			constructionUnit.entity = moduleEntity;
		}
	}
	/// <summary>
	/// Serializable per-module settings holder; nothing in this parser reads it.
	/// </summary>
	[Serializable]
	public class BuildingModuleSettings
	{
		public string identifier;
		public int moduleId;
		public BuildingModuleEntity moduleEntity;
		public Vector3 rotation;
		public Vector3 offset;
	}
}
