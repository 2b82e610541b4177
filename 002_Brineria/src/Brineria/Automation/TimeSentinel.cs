using BRARIMEX;

namespace Brineria.Automation
{
	/// <summary>
	/// Tick returns true while waiting and false once the limit is reached. A null, unset or
	/// negative limit never elapses.
	/// </summary>
	public class TimeSentinel
	{
		public float time;

		public ILiveValue<float> max;

		public bool autoClear;

		//-------------------------------------------------------------------

		public TimeSentinel(ILiveValue<float> max)
		{
			this.max = max;
		}

		//-------------------------------------------------------------------

		public bool Tick(float deltaTime)
		{
			// Tick while max < time

			if (max == null) return true;

			// exit if live value was not retrieved yet (not an error)
			if (!max.HasValue) return true;

			// exit if the live value is invalid (not an error)
			float m = max.Value;
			if (m < 0) return true;

			time += deltaTime;
			// For example, with a limit of 0.1 and time at 0.25, autoClear keeps 0.05, so a long
			// frame fires only once. Without autoClear, time keeps growing and every later call
			// returns false until Reset.
			if (time < m) return true;
			
			// take out the exceeded amount and keep ticking.
			if (autoClear) 
				time %= m;

			return false;
		}

		//-------------------------------------------------------------------

		public void Reset()
		{
			time = 0;
		}
	}
}
