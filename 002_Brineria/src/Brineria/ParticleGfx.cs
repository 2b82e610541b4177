using UnityEngine;

namespace Brineria {
	/// <summary>
	/// Drives every ParticleSystem under its object, inactive children included.
	/// </summary>
	public class ParticleGfx : MonoBehaviour {
		public void EnableEmission(bool enable) {
			foreach (var particleSystem in GetComponentsInChildren<ParticleSystem>(true))
				particleSystem.enableEmission = enable;
		}

		public void Stop(bool withChildren) {
			foreach (var particleSystem in GetComponentsInChildren<ParticleSystem>(true))
				particleSystem.Stop(withChildren);
		}
	}
}
