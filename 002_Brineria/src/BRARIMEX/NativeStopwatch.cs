/*
 * Struct stopwatch built on Stopwatch timestamps: start holds the timestamp of the current run and
 * is 0 while stopped, and taken accumulates the ticks of finished runs. Every reading adds the
 * live run to taken, so values are correct whether the watch is running or stopped. Being a
 * struct, a copy keeps its own state, so calls must go through the original variable.
 */
using System;
using System.Diagnostics;

namespace BRARIMEX
{
	public struct NativeStopwatch
	{
		long start;

		long taken;


		public static NativeStopwatch StartNew()
		{
			var value = new NativeStopwatch();

			value.Start();

			return value;
		}


		static readonly long SECONDS_FREQ = Stopwatch.Frequency;


		static readonly float SECONDS_FACTOR = 1f / SECONDS_FREQ;


		static readonly long MILLISECONDS_FREQ = Stopwatch.Frequency / 1000;


		public bool Active
		{
			get { return start != 0; }
		}


		public int Seconds
		{
			get
			{
				var span = taken;

				if( start != 0 ) span += Stopwatch.GetTimestamp() - start;

				return (int)( span / SECONDS_FREQ );
			}
		}


		public int Milliseconds
		{
			get
			{
				var span = taken;

				if( start != 0 ) span += Stopwatch.GetTimestamp() - start;

				return (int)( span / MILLISECONDS_FREQ );
			}
		}


		public TimeSpan Elapsed
		{
			get
			{
				var span = taken;

				if( start != 0 ) span += Stopwatch.GetTimestamp() - start;

				// Whole seconds and the remainder are scaled separately so that span *
				// TicksPerSecond does not overflow; e.g. at frequency 3,000,000 a span of
				// 4,500,000 gives 10,000,000 + 5,000,000 ticks, which is 1.5 s.
				return new TimeSpan( span / SECONDS_FREQ * TimeSpan.TicksPerSecond + span % SECONDS_FREQ * TimeSpan.TicksPerSecond / SECONDS_FREQ );
			}
		}


		public void Start()
		{
			// Start ignores a running watch and otherwise discards earlier time; Continue resumes
			// while keeping taken, and Restart always resets.
			if( start != 0 ) return;

			taken = 0L;
			start = Stopwatch.GetTimestamp();
		}


		public void Restart()
		{
			taken = 0L;
			start = Stopwatch.GetTimestamp();
		}


		public void Continue()
		{
			if( start != 0 ) return;

			start = Stopwatch.GetTimestamp();
		}


		public void Stop()
		{
			if( start == 0 ) return;

			taken += Stopwatch.GetTimestamp() - start;
			start = 0;
		}


		/// <summary>
		/// Passing true behaves as Start, and false as Stop.
		/// </summary>
		public void Activate( bool activate )
		{
			if( activate )
			{
				if( start != 0 ) return;

				taken = 0L;
				start = Stopwatch.GetTimestamp();
			}
			else
			{
				if( start == 0 ) return;

				taken += Stopwatch.GetTimestamp() - start;
				start = 0;
			}
		}


		public void Reset()
		{
			start = taken = 0L;
		}


		public int CompareBySeconds( int value )
		{
			var span = taken;

			if( start != 0 ) span += Stopwatch.GetTimestamp() - start;

			return ( (int)( span / SECONDS_FREQ ) ).CompareTo( value );
		}


		public int CompareBySeconds( float value )
		{
			var span = taken;

			if( start != 0 ) span += Stopwatch.GetTimestamp() - start;

			return ( span * SECONDS_FACTOR ).CompareTo( value );
		}


		public int Compare( long ticks )
		{
			var span = taken;

			if( start != 0 ) span += Stopwatch.GetTimestamp() - start;

			return ( (long)( span * ( (double)TimeSpan.TicksPerSecond / SECONDS_FREQ ) ) ).CompareTo( ticks );
		}


		public int CompareByMilliseconds( int value )
		{
			var span = taken;

			if( start != 0 ) span += Stopwatch.GetTimestamp() - start;

			return ( (int)( span / MILLISECONDS_FREQ ) ).CompareTo( value );
		}
	}
}
