/*
 * Mirrors how full the player's raw and product storages are onto the extra decors of their
 * storage buildings. Watches on both inventory storages send property changes to
 * OnInventoryPropertyChanged. That handler marks village trades dirty, sets the changed storage's
 * bit and defers the update to the next late update. UpdateStorage clamps the fill to 0..1 and
 * skips the decor refill when the fill matches the last value drawn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Brineria;
using Brineria.Game.UI;
using Brineria.Game.UI.Data;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Reactive;
using UIBuildingControl = Brineria.Game.UI.UIBuildingControl;
using UnityEngine;

namespace Brineria.Game
{
	public class PlayerStorageWatcher : PlayerDisplayData
	{
		/// <summary>
		/// These values serve both as bit indices in flags and as the storage type IDs passed to
		/// RequireStorage and GetStorage.
		/// </summary>
		public const int RAW_STORAGE_DIRTY      = 1;
		public const int PRODUCT_STORAGE_DIRTY  = 2;
		
		protected static PlayerStorageWatcher mono = null;
        protected Bit8 flags;

        protected WatchCollection playerWatches;
        protected WatchCollection inventoryWatches;

        protected Dictionary<int, float> lastFill;
		
		public static PlayerStorageWatcher Mono
		{
			get { return mono ?? (mono = new PlayerStorageWatcher()); }
		}

		public void Initialize()
		{
			// -1 is a sentinel: a fill clamped to 0..1 never approximates it, so the first update
			// for each storage always draws.
			lastFill = new Dictionary<int, float>()
			{
				{ RAW_STORAGE_DIRTY, -1 },
				{ PRODUCT_STORAGE_DIRTY, -1 },
			};

			UpdateDataWatches();
		}

		private void UpdateDataWatches()
		{
            var inventory = Player != null ? Player.Inventory : null;

			// The first call with an inventory creates the two watches. Later calls point them at
			// the current inventory's storages, or at null when there is no inventory.
			if(inventoryWatches == null)
			{
				if(inventory == null) return;

				inventoryWatches = new WatchCollection(inventory.storages.Count);
				inventoryWatches.Add(inventory.RequireStorage(RAW_STORAGE_DIRTY).WatchAnyProperty(OnInventoryPropertyChanged));
				inventoryWatches.Add(inventory.RequireStorage(PRODUCT_STORAGE_DIRTY).WatchAnyProperty(OnInventoryPropertyChanged));
			}
			else
			{
				// Each watch follows its own storage of the new inventory.
				inventoryWatches[0].Subject = inventory != null ? inventory.RequireStorage(RAW_STORAGE_DIRTY) : null;
				inventoryWatches[1].Subject = inventory != null ? inventory.RequireStorage(PRODUCT_STORAGE_DIRTY) : null;
			}
		}

		private void OnInventoryPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var storage = sender as PlayerStorage;
			if(storage == null) return;
            // Any storage change also marks the village trades dirty, because that rebuild reads
            // whether each trade can be withdrawn.
            PlayerTradesWatcher.Mono.InvalidateStorage();

            // Storage types other than these two set no bit here.
            switch(storage.type)
			{
				case RAW_STORAGE_DIRTY:       flags.SetUnsafe(RAW_STORAGE_DIRTY); break;
				case PRODUCT_STORAGE_DIRTY:   flags.SetUnsafe(PRODUCT_STORAGE_DIRTY); break;
			}

            Invalidate();
		}
		
		/// <summary>
		/// Updates both storages at once, whatever the flags hold. An unchanged fill is still
		/// skipped by the lastFill check.
		/// </summary>
		public void ForceValidate()
		{
			UpdateStorage(RAW_STORAGE_DIRTY);
			UpdateStorage(PRODUCT_STORAGE_DIRTY);
		}

        private void Invalidate()
        {
            if(flags.value == 0) return;

            Runtime.Main.OnLateUpdate += OnLateUpdate;
        }

        protected void OnLateUpdate()
        {
            Validate();
            Runtime.Main.OnLateUpdate -= OnLateUpdate;
        }

        private void Validate()
		{
			if(flags[RAW_STORAGE_DIRTY])
				UpdateStorage(RAW_STORAGE_DIRTY);

			if(flags[PRODUCT_STORAGE_DIRTY])
				UpdateStorage(PRODUCT_STORAGE_DIRTY);
		}
		
		private void UpdateStorage(int typeID)
		{
            // The bit is cleared before the early returns below, so a failed lookup does not keep
            // the storage dirty.
            switch(typeID)
			{
				case RAW_STORAGE_DIRTY:       flags[RAW_STORAGE_DIRTY] = false; break;
				case PRODUCT_STORAGE_DIRTY:   flags[PRODUCT_STORAGE_DIRTY] = false; break;
			}

			var player = GameService.ActivePlayer;
			if(player == null) return;

            var building = BuildingManager.GetStorage(typeID);
			if(building == null)
			{
				UnityEngine.Debug.Log(string.Format("Storage for " + typeID + " expected"));
				return;
			}
			
			var control = building.BuildingIconManager;
			if(control == null) return;
			
			var wrapper = control.BuildingWrapper;
			if(wrapper == null) return;

			var complex = wrapper.complexBuilding;
			if(complex == null) return;

            var inventory = player.Inventory;
			if(inventory == null) return;

			var storage = inventory.RequireStorage(typeID);
			// Example: a fill of 1.2 is clamped to 1.
			var fill = BRARIMEXMath.Clamp01(storage.Fill);

			// Example: with lastFill at 0.5 and a new fill of 0.5, nothing is redrawn.
			if(BRARIMEXMath.Approximately(lastFill[typeID], fill)) return;
			lastFill[typeID] = fill;

			complex.FillExtraDecors(fill);
		}
	}
}
