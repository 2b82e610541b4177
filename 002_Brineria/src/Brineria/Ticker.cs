using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brineria
{
	/// <summary>
	/// Raises Tick once per interval of seconds, driven by the main loop's frame time; TickEvery
	/// moves every ticker forward by extra seconds (time skips).
	/// </summary>
	public sealed class Ticker
	{
		private static readonly List<Ticker> tickers = new List<Ticker>();
		private static bool hooked;

		public readonly float interval;

		private float elapsed;

		public event Action Tick;

		private Ticker(float interval)
		{
			if (interval <= 0f) throw new ArgumentOutOfRangeException("interval");
			this.interval = interval;
		}

		public static Ticker Create(float interval)
		{
			var ticker = new Ticker(interval);
			tickers.Add(ticker);

			if (!hooked)
			{
				hooked = true;
				Runtime.Main.OnUpdate += () => TickEvery(Time.deltaTime);
			}

			return ticker;
		}

		public static void TickEvery(float seconds)
		{
			for (int i = 0; i < tickers.Count; i++)
				tickers[i].Advance(seconds);
		}

		/// <summary>
		/// Adds seconds and raises Tick once for each whole interval reached.
		/// </summary>
		public void Advance(float seconds)
		{
			elapsed += seconds;
			while (elapsed >= interval)
			{
				elapsed -= interval;
				var handlers = Tick;
				if (handlers != null) handlers();
			}
		}
	}
}
