/*
 * Copies a parent camera's projection matrix onto this camera every frame, and optionally its
 * field of view. It disables itself at start when no parent is assigned.
 */
using UnityEngine;

public class CameraSettingsWatcher : MonoBehaviour {
	public Camera parentCamera;

	private Camera _camera;

	public bool followFov = false;

	private void Start () {
	    _camera = GetComponent<Camera>();

		if(parentCamera == null){
			enabled = false;
		}
	}
	
	private void Update () {
		if(_camera == null || parentCamera == null) return;

		_camera.projectionMatrix = parentCamera.projectionMatrix;

		if(followFov){
			_camera.fieldOfView = parentCamera.fieldOfView;
		}
	}
}
