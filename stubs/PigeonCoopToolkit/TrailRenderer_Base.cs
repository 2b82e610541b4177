// Stand-in for PigeonCoopToolkit Effects.Trails, plain: keeps its emit switch, draws nothing.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
	public abstract class TrailRenderer_Base : MonoBehaviour
	{
		public bool Emit;
	}
}
