/*
 * A ShaderTween that registers with SunComponent.Instance after Start; if no instance exists yet,
 * it polls on Runtime.Main.OnUpdate until one appears.
 */
using UnityEngine;

namespace Brineria
{
    public class NightShaderTween : ShaderTween
    {
        protected override void Start() {
			base.Start ();
			RegisterToSunComponent ();
		}

		public void RegisterToSunComponent() {
			SunComponent sun = SunComponent.Instance;

			if(sun != null) {
				sun.AddNightWater(this);
			} else {
				Runtime.Main.OnUpdate += WaitSunComponent;
			}
		}

		private void WaitSunComponent() {	
			SunComponent sun = SunComponent.Instance;
			if (sun == null) return;
			// Unsubscribing before registering means the tween is added once, not again on every
			// later update.
			Runtime.Main.OnUpdate -= WaitSunComponent;
			sun.AddNightWater (this);
		}

		[ContextMenu("Read 'from' values")]
		public override void ReadFromValues ()
		{
			base.ReadFromValues ();
		}

		[ContextMenu("Read 'to' values")]
		public override void ReadToValues ()
		{
			base.ReadToValues ();
		}
    }
}
