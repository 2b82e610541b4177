/*
 * Defines a discount offer with its price, rewards, tags and a schedule of time windows.
 * GetNearestDate scans the schedule for the window running now, or else the next one to start.
 */
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using Brineria.ResourceSystem;
using Brineria.Game.Jobs;

namespace Brineria.Game
{
	public class DiscountEntity : IHaveTags, IHaveID
	{
		public DiscountType type;
		public int bonus;

		public int maxCount;

		public DynamicArray<DiscountDateEntity> scheduler;

		public ObjectWithTags includeTags;
		public ObjectWithTags excludeTags;

		public ObjectWithTags tags;

		public DynamicArray<IGameConditionEntity> conditions;

		public DynamicArray<GameEntityCount> price;

		public string description;
		public AssetUri icon;

		public string bonusText;

		public bool enabled;

		public AssetUri bannerIcon;
		public string bannerTitle;
		public string bannerDescription;

		public DynamicArray<ProbableRewardItem> reward;

		public int ID { get; set; }

		public IObjectWithTags Tags => tags;

		/// <summary>
		/// A null or empty price makes the discount free.
		/// </summary>
		public bool IsFree => price.IsNullOrEmpty();

		public bool AllowMultipleDiscounts => false;

		/// <summary>
		/// Returns the first window that started before now and ends after now; otherwise the
		/// upcoming window with the earliest start. Windows of zero or negative length are skipped,
		/// and a window starting exactly now counts as upcoming. Null means no such window exists.
		/// </summary>
		public DiscountDateEntity GetNearestDate()
		{
			if (scheduler.IsNullOrEmpty())
			{
				return null;
			}

			var currentTime = GameTime.UnixTime();

			DiscountDateEntity result = null;

			for (int i = 0; i < scheduler.size; i++)
			{
				DiscountDateEntity discountDateEntity = scheduler.array[i];

				if (discountDateEntity.Duration <= 0)
				{
					continue;
				}

				var time = discountDateEntity.startDate;
				if (time < currentTime)
				{
					if (discountDateEntity.endDate > currentTime)
					{
						return discountDateEntity;
					}

					continue;
				}

				if (result == null)
				{
					result = discountDateEntity;
				}
				else if (result.startDate > time)
				{
					result = discountDateEntity;
				}
			}
			
			return result;
		}
		
		public DiscountDateEntity GetDateByStartDate(System.TimeSpan startDate)
		{
			for (int i = 0; i < scheduler.size; i++)
			{
				DiscountDateEntity discountDateEntity = scheduler.array[i];
				if (startDate == discountDateEntity.startDate)
				{
					return discountDateEntity;
				}
			}

			return null;
		}
	}
	
	public class DiscountDateEntity
	{
		public System.TimeSpan startDate;
		public System.TimeSpan endDate;
		
		/// <summary>
		/// Length in whole seconds; any fraction is cut off.
		/// </summary>
		public int Duration => (int) (endDate - startDate).TotalSeconds;

		/// <summary>
		/// The window includes its start and excludes its end.
		/// </summary>
		public bool SatisfyDate(System.TimeSpan date)
		{
			return startDate <= date && endDate > date;
		}
	}
}
