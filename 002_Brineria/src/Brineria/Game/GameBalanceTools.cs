/*
 * Weighted random picks and border lookups over game data. Each weighted picker sums the weights,
 * draws a number within that total, and returns the first index whose running sum passes it,
 * falling back to the last index. GetRandomItemByChance limits a chance list to the given items
 * before such a draw, and the border lookups scan DynamicArray entries in order.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;

namespace Brineria.Game
{
	public static class GameBalanceTools
	{
		public static int GetRandomIndex(int[] probability)
		{
			float sum = 0;
			for(int i = 0; i < probability.Length; i++)
			{
				var value = probability[i];
				sum += value;
			}

			// The draw spans 0 to sum + 1: weights {1, 3} give sum 4, so 0.5 picks 0, 2 picks 1,
			// and 4.5 falls through to index 1; an empty array returns -1.
			float d = UnityEngine.Random.Range(0f, sum + 1f);
			int index = 0;
			for(int i = 0, sz = probability.Length; i < sz; i++)
			{
				var value = probability[i];
				index += value;
				if(index > d)
				{
					return i;
				}
			}
			return probability.Length - 1; //последний элемент
		}

		public static int GetRandomIndex(float[] probability)
		{
			float sum = 0;
			for(int i = 0; i < probability.Length; i++)
			{
				var value = probability[i];
				sum += value;
			}

			float d = UnityEngine.Random.Range(0f, sum);
			float index = 0;

			for(int i = 0, sz = probability.Length; i < sz; i++)
			{
				var value = probability[i];
				index += value;
				if(index > d)
				{
					return i;
				}
			}
			return probability.Length - 1; //последний элемент
		}

		public static int GetRandomIndex<T>(DynamicArray<T> chanceItems) where T:IHaveChance
		{
			// Pooled buffer, handed back through Lazy.Return before the method returns.
			DynamicArray<float> tmp = DynamicArray<float>.Lazy.Get();
			float sum = 0;
			for(int i = 0; i < chanceItems.size; i++)
			{
				float chance = chanceItems.array[i].Chance;
				sum += chance;
				tmp.Add(chance);
			}

			float d = UnityEngine.Random.value * sum;
			float c = 0;
			int index = chanceItems.size - 1;
			for(int i = 0; i < tmp.size; i++)
			{
				c += tmp[i];
				if(c > d)
				{
					index = i;
					break;
				}
			}
			DynamicArray<float>.Lazy.Return(ref tmp);
			return index;
		}

		public static T GetRandomValue<T>(this DynamicArray<T> chanceItems) where T:IHaveChance
		{
			int index = GetRandomIndex(chanceItems);
			return chanceItems.Get(index);
		}

		/// <summary>
		/// Returns the entry before the first one whose Border exceeds border, or the first entry
		/// if even that one does. It returns values.Peek() if none does and default when the array
		/// is empty. Borders {0, 10, 20} with border 15 give the entry at 10.
		/// </summary>
		public static T GetBoundedValue<T>(DynamicArray<T> values, float border) where T : IHaveBorder
		{
			if(values.size > 0)
			{
				for(int i = 0; i < values.size; i++)
				{
					T record = values.array[i];
					float value = record.Border;
					if(border < value)
					{
						int index = (i > 0) ? i - 1 : i;
						return values[index];
					}
				}
				return values.Peek();
			}
			return default(T);
		}

		public static T GetExactValue<T>(this DynamicArray<T> values, float border) where T : IHaveBorder
		{
			if(values.size > 0)
			{
				for(int i = 0; i < values.size; i++)
				{
					T record = values.array[i];
					float value = record.Border;
					if(BRARIMEXMath.Approximately(border, value, 1e-06f))
					{
						return values[i];
					}
				}
			}
			return default(T);
		}

		/// <summary>
		/// With no chances, a uniformly random item is returned. Otherwise only chances whose
		/// entity ID matches a non-null listed item join the weighted draw, and Void is returned
		/// when none match.
		/// </summary>
		public static GameEntity GetRandomItemByChance(System.Collections.Generic.IList<ItemEntity> itemEntities, System.Collections.Generic.IList<GameEntityChance> chances)
		{
			if(itemEntities == null || itemEntities.Count <= 0)
			{
				return GameEntity.Void;
			}
			if(chances == null || chances.Count <= 0)
			{
				ItemEntity rndItem = itemEntities.GetRandom();
				if(rndItem == null)
				{
					return GameEntity.Void;
				}
				return rndItem;
			}

			using(var entitiesIDSet = DynamicArray<int>.Get())
			{
				for(int i = 0; i < itemEntities.Count; i++)
				{
					ItemEntity itemEntity = itemEntities[i];
					if(itemEntity == null)
					{
						continue;
					}
					entitiesIDSet.Add(itemEntity.ID);
				}

				using(var filteredChances = DynamicArray<GameEntityChance>.Get())
				{
					for(int i = 0; i < chances.Count; i++)
					{
						GameEntityChance gameEntityChance = chances[i];
						if(!entitiesIDSet.Contains(gameEntityChance.entity.ID))
						{
							continue;
						}
						filteredChances.Add(gameEntityChance);
					}

					// If no chance survives filtering, there is nothing to pick from.
					if(filteredChances.size <= 0)
					{
						return GameEntity.Void;
					}
					GameEntityChance randomChance = GameBalanceTools.GetRandomValue(filteredChances);
					return randomChance.entity;	
				}
			}
		}
	}
}
