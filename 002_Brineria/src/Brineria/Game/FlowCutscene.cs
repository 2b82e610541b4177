/*
 * Loads the cutscene asset named by the flow entity's CUTSCENE_PATH key, instantiates it, plays it
 * and reports its start and end through cinematic events and the OnFinish signal. Initialize
 * assigns the asset to Active, and OnReferenceUpdate then builds and starts the cutscene. The
 * cutscene's finished event calls Finish, which releases the input block, optionally hands the
 * camera over and destroys the instance.
 */
using System;
using System.Collections;
using Assets.Project.Game.Entity;
using Brineria.Datapack.Definition;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using UnityEngine;

namespace Brineria.Game
{
	public class FlowCutscene : Reference, IHaveFlowEntity, IWillFinish
	{
		public String path;
		protected IPromise process;
		protected GameObject cutscenePrefab;
		protected CinemaDirector.Cutscene cutscene;
		public bool IsPlaying = false;
		protected ExecuteEventValidation.Anonymous inputBlock;

		public FlowEntity FlowEntity { get; set; }
		public Signal OnFinish { get; set; }

		public FlowCutscene()
		{
			// Every OnFinish emission raises SCENE_FINISHED through OnComplete, including the
			// early one for an empty path.
			this.OnFinish += OnComplete;
		}

		public void Initialize()
		{
            var entityName = FlowEntity.Name;
			path = FlowEntity.keyValuePairs.Text((PackKey)"CUTSCENE_PATH");
			// With no path, the flow ends before any asset is loaded or SCENE_STARTED is raised.
			if (path.IsNullOrEmpty())
			{
				this.OnFinish.Emit();
				return;
			}
			Active = GameResources.RequireByUri(AssetUri.Parse(path));
			process = Flow().AsPromise();
			// The validation stays in place until Finish disposes it, so input is blocked while
			// the cutscene runs.
			inputBlock = ExecuteEventsHooks.CreateValidation();
			inputBlock.function = (bdata, type) =>
			{
				//anything happened -> block
				return false;
			};

			// These handlers are attached after Active is set, so cutscene must already be
			// assigned by OnReferenceUpdate at that point; if it is still null here, the flow
			// finishes at once.
			if (cutscene == null)
			{
				Finish();
				return;
			}
			cutscene.CutsceneStarted += (sender, args) =>
			{
				IsPlaying = true;
			};
			cutscene.CutsceneFinished += (sender, args) =>
			{
                Finish();
			};

            CinematicEvent.SCENE_STARTED.Emit(new CinematicEvent(entityName));
		}

		IEnumerator Flow()
		{
			yield break;
		}

		protected void Finish()
		{
			inputBlock.TryDispose();
			// The camera handoff runs only when CAMERA_REPLACE is true and CAMERA_NAME is
			// non-empty. If no scene object has that name, only the reposition is skipped; the
			// reset and unbound camera still apply.
			var cameraReplace = FlowEntity.keyValuePairs.Bool((PackKey)"CAMERA_REPLACE", false);

			if (cameraReplace)
			{
				var cameraName = FlowEntity.keyValuePairs.Text((PackKey)"CAMERA_NAME");
				if (!cameraName.IsNullOrEmpty())
				{
					var cameraBuilding = GameObject.Find(cameraName);
					CameraControl.Mono.SetCameraFloatingActive(false);
					if (cameraBuilding != null)
						CameraControl.Mono.xRotateTransform.transform.position = cameraBuilding.transform.position;
					CameraControl.Mono.Reset();
					CameraControl.Mono.ActivateUnboundCamera();
				}
			}
			// IsPlaying is cleared before OnFinish fires, so listeners see the cutscene as
			// stopped.
			IsPlaying = false;
			this.OnFinish.Emit();
			GameObject.Destroy(cutscenePrefab);
			cutscene = null;
			Active = null;
		}

		protected override void OnReferenceUpdate()
		{
			// Copies the loaded prefab and plays the first Cutscene found on it or its children. A
			// missing GameObject or a missing component leaves cutscene null.
			var go = active.AsGameObject();
			if (go != null)
			{
				cutscenePrefab = GameObject.Instantiate(go);
				cutscene = cutscenePrefab.GetComponentInChildren<CinemaDirector.Cutscene>();
				if (cutscene != null)
				{
					cutscene.Play();
				}
			}
		}

		protected void OnComplete()
		{
            var entityName = FlowEntity.Name;
            CinematicEvent.SCENE_FINISHED.Emit(new CinematicEvent(entityName));
		}
	}
}
