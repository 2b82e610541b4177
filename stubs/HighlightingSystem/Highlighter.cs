// Stand-in for Highlighting System (Deep Dream Games), plain: keeps the highlight state, draws nothing.
using UnityEngine;

namespace HighlightingSystem
{
	public class Highlighter : MonoBehaviour
	{
		private bool occluder;
		private bool constant;
		private bool flashing;
		private Color constantColor;
		private Color flashingColorMin;
		private Color flashingColorMax;
		private float flashingFrequency;

		public void ReinitMaterials()
		{
		}

		/// <summary>
		/// Turns the constant and flashing highlight off; the occluder mode stays.
		/// </summary>
		public void Off()
		{
			constant = false;
			flashing = false;
		}

		/// <summary>
		/// Turns every mode off, the occluder mode included.
		/// </summary>
		public void Extinguish()
		{
			Off();
			occluder = false;
		}

		public void OccluderOn()
		{
			occluder = true;
		}

		public bool IsOccluder()
		{
			return occluder;
		}

		public void ConstantOn(Color color)
		{
			constantColor = color;
			constant = true;
		}

		public void ConstantOff()
		{
			constant = false;
		}

		public void FlashingOn(Color color1, Color color2, float freq)
		{
			flashingColorMin = color1;
			flashingColorMax = color2;
			flashingFrequency = freq;
			flashing = true;
		}
	}
}
