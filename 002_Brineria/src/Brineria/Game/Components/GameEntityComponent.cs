/*
 * Keeps a static registry of every awake GameEntityComponent in a compact array. Awake appends the
 * instance and remembers its slot, and OnDestroy removes it by bag deletion and updates the index
 * of the element moved into the gap. Lookups scan the whole array, comparing entities with Equals
 * or testing a predicate.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Brineria.Game.Config;

using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;

namespace Brineria.Game.Components
{
	public class GameEntityComponent : MonoBehaviour, IHaveTags
	{
		/// <summary>
		/// Shared by all instances; because of bag deletion, the order of elements is not the order
		/// of creation.
		/// </summary>
		protected static ArraySize<GameEntityComponent> cache;

		[SerializeField]
		protected GameEntity entity;

		public GameEntity Entity
		{
			get { return entity; }
		}

		protected IObjectWithTags	tags;
		public IObjectWithTags		Tags { get { return tags; } }

		/// <summary>
		/// -1 while the component is not in the registry; otherwise the component's slot in
		/// cache.array.
		/// </summary>
		protected int index = -1;
		protected void Awake()
		{
			index = cache.size;
			Arrays.Add(ref cache.array, ref cache.size, this);

			tags = GetComponent<IObjectWithTags>();
		}

		protected void OnDestroy()
		{
			// The bag delete fills the gap with another element, so that element's
			// stored index is updated to its new slot.
			Arrays.BagDeleteAt (cache.array, ref cache.size, index);
			if(index < cache.size)
				cache.array[index].index = index;
			index = -1;
		}

		/// <summary>
		/// Returns the first match in registry order, or null when no component holds an equal
		/// entity.
		/// </summary>
		public static GameEntityComponent GetByEntity(GameEntity entity)
		{
			for(int i = 0, n = cache.size; i < n; i++)
			{
				if(cache.array[i].entity.Equals(entity))
					return cache.array[i];
			}

			return null;
		}

		public static void GetAllByEntity(GameEntity entity, ICollection<GameEntityComponent> results)
		{
			for(int i = 0, n = cache.size; i < n; i++)
			{
				if(cache.array[i].entity.Equals(entity))
					results.Add(cache.array[i]);
			}
		}

		public static void GetAllByMatch(Predicate<GameEntityComponent> predicate, ICollection<GameEntityComponent> results)
		{
			for(int i = 0, n = cache.size; i < n; i++)
			{
				if(predicate(cache.array[i]))
					results.Add(cache.array[i]);
			}
		}

		/// <summary>
		/// Collects into a pooled array that the using block disposes after the result is copied
		/// out.
		/// </summary>
		public static GameEntityComponent[] GetAllByMatch(Predicate<GameEntityComponent> predicate)
		{
			using(var comps = DynamicArray<GameEntityComponent>.Get())
			{
				GameEntityComponent.GetAllByMatch(predicate, comps);
				return comps.ToArray();
			}
		}

		/// <summary>
		/// Runs action on each component whose entity equals the given one and that passes
		/// predicate, in registry order.
		/// </summary>
		public static void ForEach(GameEntity entity, Predicate<GameEntityComponent> predicate, Action<GameEntityComponent> action)
		{
			for(int i = 0, n = cache.size; i < n; i++)
			{
				var cmp = cache.array[i];

				if(!cmp.entity.Equals(entity))
					continue;

				if(!predicate(cmp))
					continue;

				action(cmp);
			}
		}
	}
}
