/*
 * Each OnUpdate compares the active player's city local time of day with the last value sent, and
 * emits TimeOfDayEvent.SHIFT once whenever it changes.
 */
using UnityEngine;
using Brineria.MVCS;

namespace Brineria.Game
{
	public class CityEventService : RuntimeComponent
	{
		protected TimeOfDayEvent e = new TimeOfDayEvent();

		#region IUpdateComponent implementation

		public void OnUpdate()
		{
			Player player = GameService.ActivePlayer.GetPlayer();
			if (player == null) 
				return;
			
			PlayerCity city = player.City;
			TimeOfDay current = city.LocalTimeOfDay;
			if (e.timeOfDay == current)
				return;

			e.timeOfDay = current;
			TimeOfDayEvent.SHIFT.Emit(e);
		}

		#endregion
	}
}
