/*
 * Reports a city's free resources minus a short-lived buffer of pending changes.
 * StoreDelayResources adjusts the buffer, restarts a stopwatch and raises a Free change. A nested
 * runtime component calls UpdateDelayTimeout, which clears the buffer after four seconds and
 * raises the change again. City is held by a property watch, which forwards the assigned city's
 * property changes through OnPropertyChanged.
 */
using System;
using CityBuilder;
using CityBuilder.Buildings.Data;
using Brineria.Game.Events;
using Brineria.MVCS;
using BRARIMEX.Reactive;
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Runtime;
using BRARIMEX.ServiceLocation;
using Time = UnityEngine.Time;

namespace Brineria.Game
{
	public class PlayerCityService : PlayerService.ReactiveComponent
	{
		protected NativeStopwatch resourcesTimeout;
		protected CityResources bufferResources;
		protected PropertyWatch cityWatch;
		protected RuntimeComponent remote;

		public PlayerCityService(PlayerService service) : base(service) {
			remote = new PlayerCityServiceRemoteUpdate(this);
			cityWatch = NotifyPropertyExtensions.WatchAnyProperty(null, (x, e) => OnPropertyChanged(e));
		}

		public PlayerCity City
		{
			get { return cityWatch.Subject as PlayerCity; }
			set { cityWatch.Subject = value; }
		}

		public CityResources Free
		{
			get
			{
				if(City == null)
				{
					return default(CityResources);
				}

				// The buffer is subtracted: with city free at 100 and 30 deposited into the
				// buffer, Free reads 70 until the timeout clears it.
				return City.Free - bufferResources;
			}
		}

		public void StoreDelayResources(CityResources delta, bool deposit)
		{
			if(delta.IsEmpty)
			{
				return;
			}

			if(deposit)
			{
				bufferResources += delta;
			}
			else
			{
				bufferResources -= delta;
			}

			// Each new delta restarts the four-second window, so the buffer clears only after four
			// seconds with no further calls.
			resourcesTimeout.Restart();
			OnPropertyChanged(PlayerCity.FreeProperty);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if(!disposing) return;

			remote.TryDispose();
			cityWatch.TryDispose();

			remote = null;
			cityWatch = null;
		}

		private void UpdateDelayTimeout()
		{
			// Leaves the buffer untouched while the stopwatch compares below four seconds.
			if (resourcesTimeout.CompareBySeconds(4) < 0) {
				return;
			}
			
			resourcesTimeout.Stop();
			if(bufferResources.IsEmpty)
			{
				return;
			}
			
			bufferResources = default(CityResources);
			OnPropertyChanged(PlayerCity.FreeProperty);
		}

		private class PlayerCityServiceRemoteUpdate : RuntimeComponent
		{
			protected PlayerCityService service;

			public PlayerCityServiceRemoteUpdate(PlayerCityService service) : base(true)
			{
				this.service = service;
			}

			public void OnUpdate()
			{
				service.UpdateDelayTimeout();
			}

			protected override void Dispose(bool disposing) {
				base.Dispose(disposing);
				if(!disposing) return;
				
				service.TryDispose();
				service = null;
			}
		}
	}
}
