/*
 * Physics raycaster for interactive decor outside edit mode. It skips work while the scene editor
 * is in edit mode or the store UI is visible. It keeps only hits on decor that has interactions
 * and retargets each to the decor's own game object. Those hits are appended after the results
 * already in the list.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Building.Editing;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using UnityEngine.EventSystems;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI
{
	public class uGUIMiniObjectRaycaster : PhysicsRaycaster
	{
		protected INewSceneBuildingEditor sceneEditor;

		protected readonly List<RaycastResult> raycasts = new List<RaycastResult>();

		public override int sortOrderPriority
		{
			get { return int.MaxValue; }
		}

		public override int renderOrderPriority
		{
			get { return int.MaxValue; }
		}

		protected override void Start()
		{
			base.Start();
			
			// sceneEditor stays null until the service appears, and until then the edit-mode check
			// in Raycast is skipped.
			Services.Wait(typeof(INewSceneBuildingEditor), (locator, o) =>
			{ 
				sceneEditor = o as INewSceneBuildingEditor;
			}); 
		}

		public override Camera eventCamera
		{
			get { return GetCamera(); }
		}
		
		public override void Raycast(PointerEventData eventData, List<RaycastResult> retVal)
		{
			if(sceneEditor != null && sceneEditor.InEditMode) return;
			
			var storeUI = WindowService.StoreUI;
			
			if (storeUI.GetVisible()) return;
			
			raycasts.Clear();
			
			base.Raycast(eventData, raycasts);

			// Walking backwards lets RemoveAt drop entries without skipping the next one.
			for (var i = raycasts.Count - 1; i >= 0; i--)
			{
				var q = raycasts[i];
				var decor = GetActiveDecor(q.gameObject);

				var hasOptions = decor != null && decor.HasInteraction;
				if(hasOptions)
				{
					q.gameObject = decor.GameObject;

					var t = decor.Transform;
					var inx = retVal.IndexOf
					(
						x => t.IsChildOf(x.gameObject.TryTransform()), 
						ByDistance
					);
					
					if(inx >= 0)
					{
						var rRes = retVal[inx];
						// Places the decor hit 0.01 in front of an earlier result that contains
						// the decor, e.g. 12.5 becomes 12.49, so the decor wins when distances are
						// compared.
						q.distance = rRes.distance - 0.01f;
						raycasts[i] = q;
						
						continue;
					}
				}

				// Decor hits with interactions but no matching earlier result are kept at their
				// own distance.
				if(!hasOptions)
				{
					raycasts.RemoveAt(i);
				}
			}

			// attach result to end of retVal
			var retValCount = retVal.Count;
			for (int i = 0, len = raycasts.Count; i < len; i++)
			{
				var raycast = raycasts[i];
				// Indices continue from the number of results that were present before appending.
				raycast.index = retValCount + i;
				retVal.Add(raycast);
			}
		}

		protected Camera GetCamera()
		{
			return CameraControl.Mono ? CameraControl.Mono.camera : base.eventCamera;
		}

		private static int ByDistance(RaycastResult x, RaycastResult y)
		{
			return x.distance.CompareTo(y.distance);
		}

		protected static Decor GetActiveDecor(GameObject gameObject)
		{
			return Decor.Get(gameObject);
		}
	}
}
