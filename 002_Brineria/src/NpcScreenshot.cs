/*
 * Moves the main camera rig to an NPC's head over two seconds and hides the NPC, the HUD and the
 * building highlight. After that, the player can orbit the view by dragging. Focus starts the
 * transition, and Update ignores input until it ends. A short click, under 0.3 s from press to
 * release, restores the HUD, the camera controls and the NPC, then destroys this object.
 */
using Brineria.Game.AI;
using Brineria.Game.Components;
using Brineria.Game.UI;
using Brineria.UI;
using System.Collections;
using CityBuilder.Buildings.Wrappers;
using UnityEngine;

public class NpcScreenshot : MonoBehaviour
{
	private const float Sensetivity = 0.5f;
	private const float ClickTime = 0.3f;
	private const float TIME_SCREENSHOT = 2f;

	private float downTime;
	private bool down;

	private Transform yCamera;
	private Transform xCamera;

	private Vector3 lastMousePos;

	private NPCBase npc;

	private bool initialized;

	private void Awake()
	{
		// Awake runs during AddComponent on an active object, so these are set before a caller can
		// reach Focus.
		yCamera = CameraControl.Mono.yRotateTransform;
		xCamera = CameraControl.Mono.xRotateTransform;
	}

	private void Update()
	{
		if (!initialized)
		{
			return;
		}

		float time = Time.time;

		if (Input.GetMouseButtonDown(0))
		{
			down = true;
			downTime = time;
			lastMousePos = Input.mousePosition;
		}

		if (Input.GetMouseButtonUp(0))
		{
			down = false;

			// A release within ClickTime counts as a click; longer presses were drags and keep the
			// view.
			if (time - downTime < ClickTime)
			{
				ReturnToNormalCamera();
				Destroy(gameObject);
			}
		}

		if (down)
		{
			var offset = Input.mousePosition - lastMousePos;
			lastMousePos = Input.mousePosition;

			// Pitch is applied and then clamped. eulerAngles.x comes back in 0 to 360, so 350
			// becomes -10 before being clamped to ±90, which keeps the camera from flipping over.
			xCamera.Rotate(Vector3.right, offset.y * Sensetivity);
			var euler = xCamera.eulerAngles;
			if (euler.x > 180) euler.x -= 360;
			euler.x = Mathf.Clamp(euler.x, -90, 90);
			xCamera.eulerAngles = euler;

			// Yaw turns opposite to horizontal mouse motion: 10 px to the right gives -5 degrees.
			yCamera.Rotate(Vector3.up, -offset.x * Sensetivity);
		}
	}

	public void Focus(NPCBase npc)
	{
		this.npc = npc;
		initialized = false;

		StartCoroutine(SwitchToCameraRoutine());
	}

	private IEnumerator SwitchToCameraRoutine()
	{
		Debug.Log("switching to NPC Camera");

		var go = npc.gameObject;

		WindowRegistry.Mono.GetWindow<IHUDWindow>().Close();
		UIBuildingControl.DisableHighlight();

		CameraLookThrough.Mono.enabled = false;
		CameraControl.Mono.enabled = false;
		CameraControl.GlobalBlocker.SetBlock(true);

		var head = go.transform.Search(PeopleItemPosition.Head);

		Vector3 pos;
		// Without a head marker, the camera goes two units above the NPC's origin.
		if (head)
		{
			pos = head.position;
		}
		else
		{
			pos = go.transform.position + Vector3.up * 2;
		}

		var dir = go.transform.forward;

		// The NPC stays hidden until ReturnToNormalCamera reactivates it.
		go.SetActive(false);

		var posCamera = CameraControl.Mono.moveTransform;
		var xCamera = CameraControl.Mono.xRotateTransform;
		var yCamera = CameraControl.Mono.yRotateTransform;

		var startPos = posCamera.position;
		var startX = xCamera.localEulerAngles;
		var startY = yCamera.localEulerAngles;

		var endRotation = Quaternion.LookRotation(dir, Vector3.up).eulerAngles;
		var endX = new Vector3(endRotation.x, 0, 0);
		var endY = new Vector3(0, endRotation.y, 0);

		float progress = 0;

		while (progress < TIME_SCREENSHOT)
		{
			yield return null;

			progress += Time.deltaTime;

			// Progress is clamped so the last frame lands exactly on the target even when
			// deltaTime carries it past two seconds.
			var t = Mathf.Clamp01(progress / TIME_SCREENSHOT);

			posCamera.position = Vector3.Lerp(startPos, pos, t);
			xCamera.eulerAngles = Vector3.Lerp(startX, endX, t);
			yCamera.eulerAngles = Vector3.Lerp(startY, endY, t);
		}

		initialized = true;
	}

	private void ReturnToNormalCamera()
	{
		WindowRegistry.Mono.GetWindow<IHUDWindow>().Open();
		UIBuildingControl.EnableHighlight();

		CameraLookThrough.Mono.enabled = true;
		CameraControl.Mono.enabled = true;
		CameraControl.GlobalBlocker.SetBlock(false);

		npc.gameObject.SetActive(true);

		if (npc is NPCHumanoid humanoid)
		{
			humanoid.Engine.Go();
		}
	}
}
