using Brineria.Game.AI.Runtime;
using CityBuilder.Buildings.Data;

namespace Brineria.Game.AI
{
	/// <summary>
	/// The opening of a building that needs its professional and items: the building, the step
	/// reached and the professional on the job.
	/// </summary>
	public class BuildingOpeningFlow
	{
		public BuildingEntity buildingEntity;
		public PlayerBuilding playerBuildingEntity;
		public BuildingOpeningFlowStatus status;
		public RuntimeProfessional professional;

		protected ItemCollectionEntity itemCollection;

		public BuildingOpeningFlow()
		{
		}

		public BuildingOpeningFlow(BuildingEntity buildingEntity)
		{
			this.buildingEntity = buildingEntity;
		}

		public IPlacingBuilding PlacingBuilding
		{
			get { return BuildService.FindObject(playerBuildingEntity); }
			set { playerBuildingEntity = value != null ? value.PlayerBuildingEntity : null; }
		}

		/// <summary>
		/// The items the building needs to open, as a collection the finder can search.
		/// </summary>
		public ItemCollectionEntity ItemCollectionEntity
		{
			get
			{
				if (itemCollection == null && buildingEntity != null)
				{
					itemCollection = new ItemCollectionEntity(buildingEntity.ID)
					{
						Name = buildingEntity.Name,
						Items = buildingEntity.RequireItems,
					};
				}
				return itemCollection;
			}
		}
	}
}
