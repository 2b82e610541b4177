/*
 * Stores building entities keyed by integer ID, with a second, case-insensitive index by name, and
 * supplies the building patcher for patching.
 */
using BRARIMEX;
using Brineria.Game;
using Brineria.Data;
using System;
using BRARIMEX.Serialization;

namespace Game.Data {
	public class BuildingRepository : EmbeddedSerializedRepository<BuildingEntity, int>, IBuildingRepository
	{
		public IIndex<BuildingEntity, string> ByName { get; private set; }
		
		public BuildingRepository() : base(Int32Comparer.Default)	{
			// With an ordinal ignore-case match, Farm and FARM find the same entry.
			ByName = this.IndexBy(x => x.Name, StringComparer.OrdinalIgnoreCase);
		}
		
		public override int GetKey(BuildingEntity entity) {
			return entity.ID;
		}


		#region Patchable

		protected override IEntityPatcher GetPatcher() {
			return BuildingEntity.Patcher;
		}

		#endregion
	}
}
