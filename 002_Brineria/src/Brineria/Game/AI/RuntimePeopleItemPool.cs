using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Collections;

namespace Brineria.Game.AI
{
	/// <summary>
	/// Pools the items townspeople carry, one pool per item. Items taken from it start loading;
	/// Release puts them back.
	/// </summary>
	public class RuntimePeopleItemPool
	{
		protected static RuntimePeopleItemPool mono;

		protected readonly Dictionary<PeopleItemEntity, Pool<RuntimePeopleItem>> pools = new Dictionary<PeopleItemEntity, Pool<RuntimePeopleItem>>();

		public static RuntimePeopleItemPool Mono
		{
			get { return mono ?? (mono = new RuntimePeopleItemPool()); }
		}

		/// <summary>
		/// An item by its name in the people items config; null for an unknown name.
		/// </summary>
		public RuntimePeopleItem Get(string itemName)
		{
			var items = GameData.PeopleItems.items;
			if (items == null || string.IsNullOrEmpty(itemName)) return null;
			return Get(items.Find(x => x.name == itemName));
		}

		public RuntimePeopleItem Get(PeopleItemEntity entity)
		{
			if (entity == null) return null;
			Pool<RuntimePeopleItem> pool;
			if (!pools.TryGetValue(entity, out pool))
			{
				var itemEntity = entity;
				pool = new AnonymousPool<RuntimePeopleItem>(new QueueRepository<RuntimePeopleItem>(), p => new RuntimePeopleItem(itemEntity));
				pools.Add(entity, pool);
			}
			var item = pool.Get();
			item.Pool = pool;
			item.Load();
			return item;
		}

		public IEnumerator WarmUpItems(AnimationPlaybackInfo info)
		{
			return WarmUpItems(new List<AnimationPlaybackInfo> { info });
		}

		/// <summary>
		/// Loads every item the animations hand around, then puts them back into their pools, so
		/// they show at once when the animations play.
		/// </summary>
		public IEnumerator WarmUpItems(List<AnimationPlaybackInfo> infos)
		{
			var items = new List<RuntimePeopleItem>();
			for (int i = 0; i < infos.Count; i++)
			{
				var info = infos[i];
				if (info == null || info.itemOperations == null) continue;
				for (int j = 0; j < info.itemOperations.Count; j++)
				{
					var item = Get(info.itemOperations[j].itemName);
					if (item != null) items.Add(item);
				}
			}

			for (int i = 0; i < items.Count; i++)
			{
				while (!items[i].ResourceLoadingDone)
					yield return null;
			}

			for (int i = 0; i < items.Count; i++)
				items[i].Release();
		}
	}
}
