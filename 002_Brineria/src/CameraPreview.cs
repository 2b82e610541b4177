/*
 * Shows a full-screen transparent overlay canvas that cycles through demo camera prefabs from the
 * camera config. The main camera root and the UI are hidden while a preview is shown. Each click
 * advances to the next camera. A click in the top-right tenth of the screen restores the main
 * camera, reloads the UI and destroys the overlay. The static methods act on the most recently
 * created instance.
 */
using UnityEngine;
using Brineria;
using Brineria.UI.uGUI;
using BRARIMEX.Extensions;
using UnityEngine.UI;
using BRARIMEX.Utility;
using Brineria.Game;

public class CameraPreview : MonoBehaviour
{
	/// <summary>
	/// The singleton instance.
	/// </summary>
	private static CameraPreview instance = null;
	public int thisCameraIndex = 0;
	public GameObject currentCamera;
	
	public static void Show()
	{
		// Each call creates a new overlay object, and the field points to the latest one.
		instance = new GameObject("blocker").AddComponent<CameraPreview>();	
	}
     
    public static void Hide ()
    {
		if (instance)
			Destroy(instance.gameObject);
    }

    public static void PlayNext()
	{
	    if (instance)
		   instance.SwitchToNextCamera();
	}

	private void Awake()
	{
		#region RectTransform

		var rt = this.gameObject.AddComponent<RectTransform>();
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.anchoredPosition = Vector2.zero;

		rt.pivot = Vector2.one / 2f;

		#endregion

		#region Canvas

		var c = this.gameObject.AddComponent<Canvas>();
		c.renderMode = RenderMode.ScreenSpaceOverlay;
		c.sortingOrder = 1000;

		#endregion

		#region Raycaster
		this.gameObject.AddComponent<GraphicRaycaster>();
		#endregion

		#region Image
		var i = this.gameObject.AddComponent<Image>();
		i.color = Color.clear;

		#endregion

		#region EventListener

		var l = this.gameObject.AddComponent<uGUIEventListener>();

		// The close area is fixed from the screen size at creation; pointer positions start at the
		// bottom-left, so this is the top-right corner.
		int xClosePosition = (int)(Screen.width * 0.9f);
		int yClosePosition = (int)(Screen.height *0.9f);

		// The index is incremented before use, so with three cameras the first one shown is index
		// 1.
		SwitchToNextCamera();

		GameService.Active.View.ActiveView.UnloadUI();

		l.Click += x =>
	 {
		 if (x.PointerData.position.x > xClosePosition)
		 {
			 if ( x.PointerData.position.y > yClosePosition)
			 {
				SwitchCamera(null);

				thisCameraIndex = 0;

				 GameService.Active.View.ActiveView.LoadUI();

				 Hide();
				 return;
			 }
		 }
	
		 SwitchToNextCamera();
	};

		#endregion
	}

	public void SwitchToNextCamera()
	{
		var config = CameraControl.Mono.Config.demoScenes;


		// Wraps to 0 after the last entry: with three cameras, 1 goes to 2 and 2 goes to 0.
		if (config.cameras.Count - 1 >  thisCameraIndex)
		{
			thisCameraIndex++;
		}
		else
		{
			thisCameraIndex = 0;
		}

		var p = config.cameras.GetByIndex(thisCameraIndex);

		Debug.Log(thisCameraIndex);

		SwitchCamera(p);
	}

	public void SwitchCamera( GameObject camera )
	{
		var cameraControl = CameraControl.Mono;

		// The LOD bias is restored before the old preview is destroyed; it pairs with the fourfold
		// bias set when a preview is instantiated.
		if (this.currentCamera != null)
		{
			LODService.Bias.Back();
			this.currentCamera.Destroy();
			this.currentCamera = null;
		}

		if (camera == null)
		{
			cameraControl.TryRootTransform().TrySetActive(true);
		}
		else
		{
			LODService.Bias.Redifine(LODService.Bias.Initial * 4f);

			cameraControl.TryRootTransform().TrySetActive(false);
			
			this.currentCamera = Instantiate(camera);
			// Adds a CameraPreviewEventListener, whose finished() call advances the preview.
			this.currentCamera.RequireComponent<CameraPreviewEventListener>();

			// The tag lets Camera.main find the preview camera while the main root is inactive.
			var c = this.currentCamera.GetComponent<Camera>();
			if (c)
				c.tag = "MainCamera";
		}
	}
}
