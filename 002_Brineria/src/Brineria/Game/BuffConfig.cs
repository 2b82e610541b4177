using System;

namespace Brineria.Game
{
	/// <summary>
	/// How strong one buff is where it is applied: the chance (in percent) that it fires, and its
	/// value, read as a count or as a percent bonus.
	/// </summary>
	public class BuffConfig
	{
		public float probability;
		public float value;

		public int Int32Value
		{
			get { return (int)Math.Round(value); }
		}

		/// <summary>
		/// The factor a percent bonus multiplies by: a value of 50 gives 1.5.
		/// </summary>
		public float PercentValue
		{
			get { return 1f + value / 100f; }
		}
	}
}
