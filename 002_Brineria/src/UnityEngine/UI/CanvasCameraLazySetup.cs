/*
 * On Awake, picks the camera a Canvas renders with and switches off spare cameras. When no canvas
 * is assigned, it uses the Canvas on the same object. When byLayer is set, the first camera in
 * Camera.allCameras whose layer is in the mask is chosen. Every fallback camera other than the
 * chosen one has its GameObject deactivated, and the choice, possibly null, becomes the canvas's
 * worldCamera.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class CanvasCameraLazySetup : MonoBehaviour
	{
		public Canvas	canvas;
		public Camera[]	fallbacks;
		public LayerMask byLayer;

		protected void Awake()
		{
			UpdateCanvasCamera();
		}
		
		void UpdateCanvasCamera()
		{
			if(canvas == null)
				canvas	= GetComponent<Canvas>();
			
			if(canvas == null)
				return;
			
			var cameras	= Camera.allCameras;
			var main	= default(Camera);
			
			// With an empty mask no camera is chosen, so every fallback is deactivated and
			// worldCamera is set to null.
			if(byLayer != 0)
				main	= GetCameraByLayer(byLayer, cameras);
			
			DeactivateCameras(fallbacks, main);
			
			canvas.worldCamera = main;
		}

        static void DeactivateCameras(IList<Camera> cameras, UnityEngine.Object selection)
		{
			if(cameras == null)
				return;
			
			for(int i = 0, count = cameras.Count; i < count; i++)
			{
				var c = cameras[i];
				
				if(c == null)
					continue;
				
				if(c == selection)
					continue;
				
				c.gameObject.SetActive(false);
			}
		}

		static Camera GetCameraByLayer(LayerMask layer, IList<Camera> cameras)
		{
			if(cameras == null)
				return null;
			
			for(int i = 0, count = cameras.Count; i < count; i++)
			{
				var  c	= cameras[i];
				
				if(c == null)
					continue;

				// Turns the camera's layer index into its mask bit, for example layer 3 gives 8.
				var value		= 1 << c.gameObject.layer;
				
				// Matches when the mask includes the camera's layer bit. Example: a mask
				// holding layers 5 and 8 matches a camera on layer 5.
				if((layer & value) != 0)
					return c;
			}

			return null;
		}
	}
}
