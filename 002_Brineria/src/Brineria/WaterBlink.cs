/*
 * Each LateUpdate moves this object to where a ray through the bottom centre of the screen hits
 * the terrain physics layers, 0.2 units above the hit. It then turns the object's yaw by its
 * signed distance from a plane fixed at Awake.
 */
using UnityEngine;
using Brineria;
using Brineria.Game;
using CameraService = Brineria.Game.CameraService;

namespace Brineria
{
    public class WaterBlink : MonoBehaviour
    {
		protected Camera cachedCamera;
		protected Plane worldCenter;
		protected Vector3 startRotation;
		[SerializeField]
		protected float rotationScale;

        public void Awake() {
			cachedCamera = CameraControl.Mono != null ? CameraControl.Mono.camera : null;
			if(cachedCamera == null) cachedCamera = Camera.main;
			worldCenter = new Plane(-transform.right, transform.position);
			startRotation = transform.eulerAngles;
		}

		public void LateUpdate() {
			Vector3 screenBottom = new Vector3(0.5f * cachedCamera.pixelWidth, 0 * cachedCamera.pixelHeight);

			Ray ray = cachedCamera.ScreenPointToRay(screenBottom);
			RaycastHit hitInfo;
			TerrainPhysicsLayer layer;
			if(CameraService.RaycastPhysicsLayers(ray, out hitInfo, out layer, float.PositiveInfinity)) {
				transform.position = hitInfo.point + Vector3.up *0.2f;
				Vector3 rotation = startRotation;
				// Example: at 10 units from the plane, on the side its normal faces, a
				// rotationScale of 0.5 lowers the yaw by 5 degrees from the starting rotation.
				rotation.y -= worldCenter.GetDistanceToPoint(transform.position) * rotationScale;
				transform.eulerAngles = rotation;
			}
		}
    }
}
