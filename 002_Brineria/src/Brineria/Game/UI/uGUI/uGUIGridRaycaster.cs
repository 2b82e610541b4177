/*
 * Physics raycaster for building placement and editing. When a pointer event passes the mode
 * checks, it takes the first hit from the base raycast and reports it with its game object
 * replaced by a shared static receiver, so the receiver's uGUIEventListener gets those clicks.
 * CanExecuteCast runs before the cast and CanContinue runs on its hits. Both return a negative
 * code to reject and 0 or 1 to go on.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Building.Editing;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.Game.UI.uGUI
{
	public class uGUIGridRaycaster : PhysicsRaycaster
	{
		[SerializeField] private int _sortOrderPriority = 5;

		protected static GameObject receiver;
		protected static uGUIEventListener eventListener;

		protected static INewSceneBuildingEditor sceneEditor;

		public bool forceRaycast;

		public static GameObject Receiver
		{
			// The receiver is created on first access and reused from then on.
			get { return receiver ? receiver : (receiver = CreateReceiver());}
		}

		public static uGUIEventListener EventListener {
			// Reading Receiver may run CreateReceiver, which also fills eventListener for later
			// calls.
			get { return eventListener ? eventListener : uGUIEventListener.Get(Receiver);}
		}

		public static INewSceneBuildingEditor SceneEditor
		{
			get { return sceneEditor ?? (sceneEditor = Services.Get<INewSceneBuildingEditor>());}
		}

		public override Camera eventCamera
		{
			get { return Camera.main; }
		}

		public override int sortOrderPriority
		{
			get { return _sortOrderPriority; }
		}
		
		public override void Raycast(PointerEventData pointer, List<RaycastResult> hits)
		{
			var operation = CanExecuteCast(pointer);
			if(operation < 0) return;
			
			// The pooled list is returned on both the reject path and the success path.
			var preparedTemp = ListPool<RaycastResult>.Lazy.Get();

			base.Raycast(pointer, preparedTemp);
			
			var canContinue = CanContinue(preparedTemp);
			if(canContinue < 0)
			{
				preparedTemp.LazyReturn();
				return;
			}

			// Only this single hit is reported, and its target becomes the receiver.
			var q = preparedTemp[0];
			
			SetGameObject(ref q, Receiver);
			
			// index is the result's position in the shared hits list, so it continues from the
			// count already there.
			q.index = hits.Count;
			
			hits.Add(q);
			
			preparedTemp.LazyReturn();
		}

		public int CanExecuteCast(PointerEventData pointer)
		{
			// forceRaycast skips every mode check below.
			if(forceRaycast) return 1;

			if(!pointer.IsLeftMouse() && !pointer.IsMiddleMouse()) return -1;

			if(!IsEditMode()) return -2;
			
			if(IsCustomization()) return -4;

			// Preview returns before the editor-operation checks, so the Move, Rotate and Remove
			// rules do not apply during construction preview.
			if(InPreivew()) return 0;

			if(SceneEditor != null)
			{
				switch (sceneEditor.BuildingEditingOperation)
				{
					case BuildingEditingOperation.Move:
					case BuildingEditingOperation.Rotate:

						if(UIBuildingControl.Selection == null) return -3;
						break;
					
					// Remove rejects with the same code as customization.
					case BuildingEditingOperation.Remove: return -4;
				}
			}

			return 0;
		}

		public int CanContinue(List<RaycastResult> hits)
		{
			// An empty cast rejects; when there is no scene editor, any hit is accepted.
			if(hits.Count <= 0) return -1;

			if(SceneEditor == null) return 0;
			
			if(UIBuildingControl.Selection != null)
			{
				// sceneEditor is read directly here; it has been filled through SceneEditor
				// above.
				switch (sceneEditor.BuildingEditingOperation)
				{
					case BuildingEditingOperation.Move:
					case BuildingEditingOperation.Rotate:

						// With a selection, Move and Rotate reject when any hit lies under a
						// UIBuildingControl.
						if(hits.Exists(x => UnityTools.GetComponentInParentQuick<UIBuildingControl>(GetGameObject(x).TryTransform()))) return -2;
						
						break;
					
					default:
						var selection = UIBuildingControl.Selection.transform;
						
						// Other operations reject when any hit is part of the selected building's
						// hierarchy.
						if(hits.Exists(x => GetGameObject(x).transform.IsChildOf(selection))) return -3;
						break;
				}
			}
			else
			{
				// With no selection, only Move and Rotate are checked, again against hits under a
				// UIBuildingControl.
				switch (sceneEditor.BuildingEditingOperation)
				{
					case BuildingEditingOperation.Move:
					case BuildingEditingOperation.Rotate:
						if(hits.Exists(x => UnityTools.GetComponentInParentQuick<UIBuildingControl>(GetGameObject(x).TryTransform()))) return -4;
						break;
				}
			}

			return 0;
		}

		private bool IsEditMode()
		{
			if(SceneEditor != null)
			{
				switch (sceneEditor.EditMode)
				{
					case EditMode.Editing:
					case EditMode.Building:
						return true;
				}
			}
			
			// The HUD layout also counts as edit mode when the scene editor is absent or its mode
			// does not match.
			var hudWindow = WindowService.HUDWindow;
			if(hudWindow != null)
			{
				switch (hudWindow.Layout)
				{
					case HUDWindow.Layout.Editor:
					case HUDWindow.Layout.Build:
					case HUDWindow.Layout.ConstructionPreview:
						return true;
					
				}
			}

			return false;
		}

		private bool IsCustomization()
		{
			var storeUI = WindowService.StoreUI;
			
			return storeUI.GetVisible()  && storeUI.ActiveLayout == ConstructionsWindowTools.Layout.Customize;
		}

		private bool InPreivew()
		{
			var hud = WindowService.HUDWindow;
			if(hud == null) return false;
			
			switch (hud.Layout)
			{
				case HUDWindow.Layout.ConstructionPreview:
					return true;
			}

			return false;
		}

		private static GameObject CreateReceiver()
		{
			var go = new GameObject("#GridRaycaster")
			{
				layer = (int)Layers.IgnoreRaycast
			};
			
			DontDestroyOnLoad(go);
			
			eventListener = go.AddComponent<uGUIEventListener>();

			return go;
		}

		private static GameObject GetGameObject(RaycastResult value)
		{
			return value.gameObject;
		}

		private static void SetGameObject(ref RaycastResult value, GameObject gameObject)
		{
			value.gameObject = gameObject;
		}
	}
}
