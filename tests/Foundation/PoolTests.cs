/*
 * Checks the pools of the BRARIMEX collections. The tests cover handing objects out and taking
 * them back with their acquire, return and destroy hooks, the limit on free objects, clearing, and
 * telling apart objects whose hash codes are equal. The same file also checks a few other helpers:
 * the container pool, a handle cache keyed by URL, layer masks, array sorting, a two-key
 * repository and asset URL parsing.
 */
using IPoolObject = BRARIMEX.IPoolObject;
using BRARIMEX.Bits;
using BRARIMEX.Collections;
using Xunit;

namespace Brineria.Tests.Foundation
{
	public class PoolTests
	{
		/// <summary>
		/// Item counts each hook the pool calls on it, so tests can assert how often each was
		/// called. The pool fills in its Pool property on Get.
		/// </summary>
		private sealed class Item : IPoolObject, IHavePool
		{
			public int acquired, returned, destroyed;

			public Pool Pool { get; set; }

			public void OnAcquire() { acquired++; }
			public void OnReturn() { returned++; }
			public void OnDestroy() { destroyed++; }
		}

		private sealed class NativeItem : INativePoolObject
		{
			public int acquired, returned;

			public void OnAcquire() { acquired++; }
			public void OnReturn() { returned++; }
		}

		[Fact]
		public void ReturnedObjectIsHandedOutAgain()
		{
			int created = 0;
			// The factory counts the objects it creates. After the release, Get hands back the
			// same item, so created stays 1 while acquired reaches 2.
			var pool = Pool.Create<Item>(new StackRepository<Item>(), p => { created++; return new Item(); });

			var item = pool.Get();
			Assert.Same(pool, item.Pool);
			Assert.Equal(1, item.acquired);

			Assert.True(item.TryRelease());
			Assert.Equal(1, item.returned);
			Assert.Equal(1, pool.FreeCount);

			Assert.Same(item, pool.Get());
			Assert.Equal(1, created);
			Assert.Equal(2, item.acquired);
			Assert.Equal(0, pool.FreeCount);
		}

		[Fact]
		public void PoolRefusesStrangersAndDestroysOverTheFreeLimit()
		{
			var pool = Pool.Create<Item>(new StackRepository<Item>(), p => new Item());
			// With a limit of one free object, first fills the free slot, so second is refused and
			// destroyed. Count is then 1 because only first is still tracked.
			pool.MaxFreeCount = 1;

			// The pool never handed this object out, so it refuses to take it back.
			Assert.False(pool.Return(new Item()));

			var first = pool.Get();
			var second = pool.Get();
			Assert.True(pool.Return(first));
			Assert.False(pool.Return(second));
			Assert.Equal(1, second.destroyed);
			Assert.Equal(1, pool.Count);
		}

		[Fact]
		public void ObjectHeldWhileTheFreeOnesAreClearedIsTakenBack()
		{
			var pool = Pool.Create<Item>(new StackRepository<Item>(), p => new Item());
			var held = pool.Get();
			Assert.True(pool.Get().TryRelease());

			// Clear drops the one free object and returns that count. The held object still
			// belongs to the pool, so returning it afterwards is accepted and makes it free.
			Assert.Equal(1, pool.Clear());

			Assert.True(pool.Return(held));
			Assert.Equal(1, pool.FreeCount);
		}

		private sealed class SameHashItem : IPoolObject
		{
			public int returned;

			public void OnAcquire() { }
			public void OnReturn() { returned++; }
			public void OnDestroy() { }
			/// <summary>
			/// The constant hash makes every instance collide, so the pool has to track live
			/// objects by identity.
			/// </summary>
			public override int GetHashCode() { return 7; }
		}

		[Fact]
		public void LiveObjectsWithEqualHashCodesAreTrackedApart()
		{
			var pool = Pool.Create<SameHashItem>(new StackRepository<SameHashItem>(), p => new SameHashItem());

			var first = pool.Get();
			var second = pool.Get();
			Assert.Equal(2, pool.Count);

			Assert.True(pool.Return(first));
			Assert.True(pool.Return(second));
			Assert.Equal(1, first.returned);
			Assert.Equal(1, second.returned);
			Assert.Equal(2, pool.FreeCount);

			// The stack repository hands back the object returned last, here second. Count stays 2
			// because no new object is created.
			var again = pool.GetEntry();
			Assert.Same(second, again.Value);
			Assert.True(again.IsActive);
			Assert.Equal(2, pool.Count);
		}

		[Fact]
		public void HandleSavedOverAnotherReplacesItUnderItsUri()
		{
			var cache = new Brineria.ResourceSystem.HandleCacheByUrl();
			var url = new Brineria.ResourceSystem.AssetUrl("file", null, "textures", "roof", "png");
			var uri = url.AsUri();
			var first = Brineria.ResourceSystem.ResourceFactory.Constant(uri, url, "first");
			var second = Brineria.ResourceSystem.ResourceFactory.Constant(uri, url, "second");

			// A second Save under the same URL replaces the first handle. After Delete, the URI
			// finds nothing.
			cache.Save(url, first);
			cache.Save(url, second);
			Assert.Same(second, cache.GetSuccessful<Brineria.ResourceSystem.IResourceHandle>(uri));

			cache.Delete(url);
			Assert.Null(cache.GetSuccessful<Brineria.ResourceSystem.IResourceHandle>(uri));
		}

		[Fact]
		public void ContainerPreparesAnObjectOnGetWhileSomeoneListens()
		{
			var container = new ObjectPoolContainer(typeof(NativeItem));
			// While a listener is subscribed, Get calls OnAcquire and Return calls OnReturn, and
			// the returned object comes back on the next Get.
			container.Subscribe(ObjectPoolEvent.Acquire, o => { });

			var item = (NativeItem)container.Get();
			Assert.Equal(1, item.acquired);
			Assert.Equal(0, item.returned);

			Assert.True(container.Return(item));
			Assert.Same(item, container.Get());
			Assert.Equal(2, item.acquired);
			Assert.Equal(1, item.returned);
		}

		[Fact]
		public void LayerPassedAsAMaskSelectsThatLayersBit()
		{
			// Layers.Water converts to the mask 1 << 4 = 16, the bit for layer 4, and SetLayer
			// puts the object on layer 4 itself.
			UnityEngine.LayerMask mask = Layers.Water;
			Assert.Equal(1 << 4, (int)mask);
			var go = new UnityEngine.GameObject();
			BRARIMEX.Utility.UnityTools.SetLayer(go, Layers.Water, false);
			Assert.Equal(4, go.layer);
		}

		[Fact]
		public void PlainArraySortsInARangeAndWhole()
		{
			var numbers = new[] { 3, 1, 4, 2 };
			// Only the first two elements are sorted: {3, 1} becomes {1, 3} and 4, 2 stay in
			// place. The call without a range then sorts the whole array.
			BRARIMEX.Arrays.Sort(numbers, 0, 2);
			Assert.Equal(new[] { 1, 3, 4, 2 }, numbers);
			BRARIMEX.Arrays.Sort(numbers);
			Assert.Equal(new[] { 1, 2, 3, 4 }, numbers);
		}

		[Fact]
		public void EntityReplacedUnderItsKeyIsNoLongerFoundByItsOldName()
		{
			// The first key is x[0] parsed as an int and the second key is x[1]. Saving { "1",
			// "mill" } replaces the entry under key 1, so its old name "farm" no longer finds it.
			var repository = new BRARIMEX.Data.Runtime.RuntimeKeyRepository<int, string, string[]>.Anonymous(x => int.Parse(x[0]), x => x[1]);
			var renamed = new[] { "1", "mill" };
			repository.Save(new[] { "1", "farm" });
			repository.Save(renamed);

			Assert.Null(repository.GetByKey2("farm"));
			Assert.Same(renamed, repository.GetByKey2("mill"));
		}

		[Fact]
		public void PathEndingInANameWithoutExtensionKeepsThatName()
		{
			// The last segment has no dot, so it becomes the filename with "music" as its
			// directory, and AsText gives back the same text.
			var url = Brineria.ResourceSystem.AssetUrl.Parse("file://host/music/theme");

			Assert.Equal("music", url.directory);
			Assert.Equal("theme", url.filename);
			Assert.Equal("file://host/music/theme", url.AsText());
		}
	}
}
