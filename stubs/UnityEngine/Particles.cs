// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public bool enableEmission { get; set; } = true;

		public void Play()
		{
			Play(true);
		}

		/// <summary>
		/// Only the isPlaying flags change and nothing is emitted, where Unity starts the
		/// simulation.
		/// </summary>
		public void Play(bool withChildren)
		{
			isPlaying = true;
			if (withChildren)
				foreach (var child in GetComponentsInChildren<ParticleSystem>())
					if (child != this)
						child.isPlaying = true;
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			isPlaying = false;
			if (withChildren)
				foreach (var child in GetComponentsInChildren<ParticleSystem>())
					if (child != this)
						child.isPlaying = false;
		}
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}

	public sealed class ParticleRenderer : Renderer
	{
	}
}
