/*
 * Holds a player's cities keyed by city ID and keeps each city's player in step with the owner,
 * including after a player switch. Cities can be looked up by ID or by scene name, and Update
 * forwards to every city.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;

namespace Brineria.Game
{
	public class PlayerCountry : Player.Component
	{
		public TimeSpan PreviusSession { get; set; }
		
		
		public readonly Dictionary<Int32, PlayerCity> Cities;

		public PlayerCountry(Player service) : base(service)
		{
			Cities = new Dictionary<Int32, PlayerCity>();
		}

		/// <summary>
		/// Returns 1 with no change when this exact instance is already stored. Otherwise it stores
		/// the city under its ID, replacing any city with that ID, and returns 0.
		/// </summary>
		public Int32 RegisterCity(PlayerCity city)
		{
			if (Cities.ContainsValue(city)) return 1;
			
			Cities[city.ID] = city;
			city.SetPlayer(this.Player);
			return 0;
		}
		
		/// <summary>
		/// Returns -1 when no city has this ID.
		/// </summary>
		public Int32 UnregisterCity(PlayerCity city)
		{
			if (!Cities.Remove(city.ID)) return -1;
			city.SetPlayer(null);
			return 0;
		}

		public void RegisterCities(Dictionary<Int32, PlayerCity> cities)
		{
			foreach (var pair in cities)
			{
				var city = pair.Value;
				RegisterCity(city);
			}
		}

		protected override void OnSwitchPlayer()
		{
			base.OnSwitchPlayer();
            
			foreach (var pair in Cities)
			{
				var city = pair.Value;
				if (city != null) city.SetPlayer(this.Player);
			}
		}

		public Boolean HasCity(Int32 id)
		{
			return Cities.ContainsKey(id);
		}

		public PlayerCity GetCity(Int32 cityID)
		{
			PlayerCity city;
			return Cities.TryGetValue(cityID, out city) ? city : null;
		}

		public void Update()
		{
			foreach (var city in Cities)
			{
				city.Value.Update();
			}
		}
		
		/// <summary>
		/// Linear scan in which the first city whose scene name matches wins.
		/// </summary>
		public PlayerCity GetCity(UnityLevel levelName)
		{
			foreach( var city in this.Cities)
			{
				if(city.Value.Entity.SceneName == levelName)
				{
					return city.Value;
				}
			}
			return null;
		}

		public PlayerCity GetDefaultCity()
		{
			return GetCity(GameLevels.Default);
		}
	}
}
