/*
 * Emits hourly, per-minute and per-second game events from OnUpdate by truncating the elapsed time
 * from GameTime.UnixTime() to whole units and comparing each unit count with its stored value. One
 * GameTimeEvent object is reused for every emission.
 */
using UnityEngine;
using Brineria.MVCS;
using BRARIMEX;


namespace Brineria.Game
{
	public class GameTimeEventService : RuntimeComponent
	{

		protected int hours;
		protected int minutes;
		protected int seconds;

		protected GameTimeEvent evt = new GameTimeEvent();
		
		public GameTimeEventService()
		{
		}


		public void OnUpdate()
		{
			evt.time = GameTime.UnixTime();

			// The cast truncates the total; for example, frames at 3599.9 s and 3600.2 s give hour
			// counts of 0 and 1, so the hour value changes.
			if( Property.Set(ref hours, (int)evt.time.TotalHours) )
			{
				GameTimeEvent.EVERY_HOUR.Emit(evt, Context.Game);
			}

			if( Property.Set(ref minutes, (int)evt.time.TotalMinutes) )
			{
				GameTimeEvent.EVERY_MINUTE.Emit(evt, Context.Game);
			}

			if( Property.Set(ref seconds, (int)evt.time.TotalSeconds) )
			{
				GameTimeEvent.EVERY_SECOND.Emit(evt, Context.Game);
			}

		}
	}

}
