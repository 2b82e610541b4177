/*
 * Resolves an AssetUri to an AssetUrl by asking a list of route sources, each with a byte
 * priority, highest priority first; the first source that answers wins. SubmitRoutes only marks
 * the list dirty when the order may change, and the list is re-sorted at the next TryGetUrl.
 * AssetRouteTable is a dictionary-backed source, and one shared instance, DefaultRoutes, is
 * registered one step below the default priority.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;
using Brineria;

namespace Brineria.ResourceSystem{
	public static class AssetDNS{

		public static AssetRouteTable DefaultRoutes{ get{
			return defaultRoutes;
		}}
		
		public static void SubmitRoutes(IAssetRoutes instance, AssetRoutePriority priority){
			SubmitRoutes(instance, (byte)priority);
		}
		public static void SubmitRoutes(IAssetRoutes instance, byte priority=DefaultPriority){
			RoutePriority p = new RoutePriority(instance, priority);
			// Entries match by source reference only, so resubmitting a source changes its
			// priority instead of adding a second entry.
			int index = priorityArray.IndexOf(p, RouteByReference.Default);
			if(index<0){
				priorityArray.Add(p);
			}else{
				// The same priority leaves the order unchanged, so the list is not marked dirty.
				if(priorityArray.array[index].priority==priority)
					return;
				else priorityArray.array[index] = p;
			}
			isDirty = true;
		}
		public static bool RemoveRoutes(IAssetRoutes instance){
			if(instance==null) return false;
			// The priority of 0 is a placeholder, because RouteByReference ignores priority.
			RoutePriority p = new RoutePriority(instance, 0);
			return priorityArray.Remove(p, RouteByReference.Default);
		}
		public static bool TryGetUrl(AssetUri uri, out AssetUrl url){
			if(isDirty) UpdateDirty();
			// After UpdateDirty sorts ascending, walking from the end asks the highest priority
			// first; a source at 20 is asked before DefaultRoutes at 19.
			for(int i=priorityArray.size-1; i>=0; --i){
				IAssetRoutes instance = priorityArray.array[i].instnace;
				if(instance.TryGetUrl(uri, out url)){
					return true;
				}
			}
			url = default(AssetUrl);
			return false;
		}
		
		private const byte DefaultPriority = 20;
		private static readonly DynamicArray<RoutePriority> priorityArray = new DynamicArray<RoutePriority>();
		private static readonly AssetRouteTable defaultRoutes = new AssetRouteTable();
		private static bool isDirty;
		
		private static void UpdateDirty(){
			// Sorts only the first size slots, which are the live entries of the backing array.
			Array.Sort(priorityArray.array, 0, priorityArray.size, RouteByPriority.Default);
			isDirty = false;
		}
		
		private struct RoutePriority{
			public readonly byte priority;
			public readonly IAssetRoutes instnace;
			public RoutePriority(IAssetRoutes instnace, byte priority){
				this.instnace = instnace;
				this.priority = priority;
			}
		}
		private class RouteByPriority: IComparer<RoutePriority>{
			public static readonly RouteByPriority Default = new RouteByPriority();
			public int Compare(RoutePriority x, RoutePriority y){
				return x.priority.CompareTo(y.priority);
			}
		}
		private class RouteByReference: IEqualityComparer<RoutePriority>{
			public static readonly RouteByReference Default = new RouteByReference();
			public bool Equals(RoutePriority x, RoutePriority y){
				return x.instnace==y.instnace;
			}
			public int GetHashCode(RoutePriority x){
				return RuntimeHelpers.GetHashCode(x.instnace);
			}
		}

		static AssetDNS(){
			// DefaultRoutes is registered at 19, so a source submitted with the default 20 is
			// asked before it.
			priorityArray.Add(new RoutePriority(defaultRoutes, DefaultPriority-1));
		}
	}
	
	public class AssetRouteTable: IAssetRoutes{
		protected Dictionary<AssetUri, AssetUrl> dictionary;
		
		public AssetRouteTable(){
			this.dictionary = new Dictionary<AssetUri, AssetUrl>(AssetUriEquality.Default);
		}
		
		public bool TryGetUrl(AssetUri uri, out AssetUrl url){
			return dictionary.TryGetValue(uri, out url);
		}
		public bool Redirect(AssetUri uri, AssetUrl url, bool overwrite){
			// Without overwrite, an existing mapping is kept and false is returned; with
			// overwrite, the mapping is replaced.
			if(!overwrite && dictionary.ContainsKey(uri))
				return false;
			dictionary[uri] = url;
			return true;
		}
		public bool Remove(AssetUri uri){
			return dictionary.Remove(uri);
		}
	}
}
