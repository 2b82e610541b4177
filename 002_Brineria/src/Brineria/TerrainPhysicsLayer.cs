/*
 * Registers one collider with CameraControl.Mono's TerrainPhysicsLayers at Awake and raycasts
 * against that collider alone; with no collider, it returns false and a default hit.
 */
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria
{
    public class TerrainPhysicsLayer : MonoBehaviour
    {
		[SerializeField]
		protected Collider collider;

		private void Awake() {
			if(collider == null) collider = this.GetComponentQuick<Collider>();
			CameraControl c = CameraControl.Mono;
			if(c) c.TerrainPhysicsLayers.Add(this);
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = default(RaycastHit);
			return collider != null && collider.Raycast(ray, out hitInfo, maxDistance);
		}
    }
}
