/*
 * Builds Unity LOD levels for a transform hierarchy from object names: a name containing "LOD_"
 * plus digits gives a transition height of those digits divided by a hundred. ComplexLOD gathers
 * renderers into levels sorted by height and emits them highest first. LODService feeds one static
 * shared ComplexLOD and clears it after each build, so the next call starts empty. Helpers attach
 * the result to an LODGroup, log levels, force levels on groups, and read and write
 * QualitySettings.lodBias through Bias.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game
{
	public class ComplexLOD
	{
		protected struct Node: IHaveKey<float>
		{
			public float key;
			public List<Renderer> renderers;

			public Node(float key,  List<Renderer> renderers)
			{
				this.key = key;
				this.renderers = renderers;
			}

			public float Key
			{
				get { return key; }
			}

			public List<Renderer> LazyRenderers
			{
				get { return renderers ?? (renderers = new List<Renderer>()); }
			}

			/// <summary>
			/// Keeps the emptied list, so Insert can reuse this slot without allocating a new one.
			/// </summary>
			public void Clear()
			{
				key = 0;
				renderers.Clear();
			}
		}

		/// <summary>
		/// count is the number of slots in use; nonEmptyCount is how many of them hold renderers,
		/// and it sizes the array ToArray returns.
		/// </summary>
		protected int count;
		protected int nonEmptyCount;
		
		protected Node[] nodes = Arrays<Node>.Empty;

		/// <summary>
		/// For example, "Tree_LOD_25" files the transform's renderers under 0.25.
		/// </summary>
		public bool Combine(Transform transform, bool shallow)
		{
			if(transform == null)
			{
				return false;
			}
			
			float key;
			
			// Names with no valid LOD suffix, or with a key below 0.01, are rejected here;
			// this overload takes only named levels.
			if(!LODService.TryGetRelativeHeight(transform.name, out key) || key < 0.01f)
			{
				return false;
			}
			
			return Combine(transform, shallow, key);
		}
		
		/// <summary>
		/// Keys the binary search treats as equal share one node. Adds the transform's own
		/// renderers when shallow and its whole subtree's renderers otherwise. Returns true only if
		/// at least one renderer was added.
		/// </summary>
		public bool Combine(Transform transform, bool shallow, float key)
		{
			int index = IndexOf(key);

			// A negative search result is the bitwise complement of the insertion point, which
			// keeps the keys ascending.
			if(index < 0) Insert(index = ~index, key);
			
			nodes[index].key = key;

			List<Renderer> collection = nodes[index].LazyRenderers;
			
			int initCount = collection.Count;
			bool isEmpty = initCount <= 0;

			List<Component> renderers = ListPool<Component>.Lazy.Get();
			
			if(shallow)
			{
				transform.GetComponents(typeof(Renderer), renderers);
			}
			else
			{
				UnityTools.GetComponentsInChildren(transform, typeof(Renderer), true, renderers);
			}

			for(int i = 0, size = renderers.Count; i < size; i++)
			{
				Component renderer = renderers[i];
				
				if(renderer is ParticleRenderer) continue;
				
				collection.Add(renderer as Renderer);
			}

			ListPool<Component>.Lazy.Return(renderers);
			
			if(initCount >= collection.Count) return false;

			// Counted once per node, when it first receives renderers.
			if(isEmpty && collection.Count > 0)
			{
				nonEmptyCount++;
			}
			
			return true;
		}

		/// <summary>
		/// Walks from the highest key down and skips empty nodes, so keys 0.01, 0.3 and 0.6 come
		/// out as 0.6, 0.3, 0.01.
		/// </summary>
		public LOD[] ToArray(bool clear = false)
		{
			if(nonEmptyCount <= 0)
			{
				return Arrays<LOD>.Empty;
			}

			LOD[] buffer = new LOD[nonEmptyCount];

			for(int i = count - 1, j = 0; i >= 0 && j < nonEmptyCount; i--)
			{
				Node node = nodes[i];
				
				List<Renderer> list = node.renderers;
				
				if(list.Count <= 0)
				{
					continue;
				}

				buffer[j++] = new LOD(node.key, list.ToArray());
			}

			if(clear)
			{
				Clear();
			}

			return buffer;
		}

		public void Clear()
		{
			for(int i = 0; i < count; i++) nodes[i].Clear();
			
			count = nonEmptyCount = 0;
		}

		protected int IndexOf(float key)
		{
			return ArrayTools.BinarySearchValueType(nodes, 0, count, key, Approximately.Default);
		}

		/// <summary>
		/// Grows the array when it is full, then shifts later nodes up one and moves the node from
		/// slot count, with any emptied list it holds, into the gap.
		/// </summary>
		private void Insert(int index, float key)
		{
			if(count == nodes.Length)
			{
				ArrayTools.GrowPow2(ref nodes, count, count + 1);
			}
			
			if(index >= count)
			{
				nodes[index].key = key;
			}
			else
			{
				Node node = nodes[count];
				node.key = key;
				
				Array.Copy(nodes, index, nodes, index + 1, count - index);

				nodes[index] = node;
			}
			
			count++;
		}
	}
	public class LODService
	{
		private static readonly int prefixOffset;
		private static readonly ComplexLOD bufferLOD;

		public static readonly ExternalOverride<float> Bias;

		public static readonly float DefaultCull;
		
		public static readonly string PrefixLOD;

		static LODService()
		{
			DefaultCull = 0.01f;
			PrefixLOD = "LOD_";
			
			bufferLOD = new ComplexLOD();
			prefixOffset = PrefixLOD.Length;
			
			Bias = new ExternalOverride<float>(() => QualitySettings.lodBias, x => QualitySettings.lodBias = x);
		}
		
		public static bool IsNameOfLOD(string name)
		{
			return name.StartsWith(PrefixLOD, StringComparison.OrdinalIgnoreCase);
		}
		
		/// <summary>
		/// Returns an existing LODGroup as it is. Adds a new one only when at least one level has
		/// renderers, and returns null otherwise.
		/// </summary>
		public static LODGroup InitializeLOD(GameObject root)
		{
			if(root == null)
			{
				return null;
			}
			
			LODGroup lodGroup = UnityTools.TryComponent<LODGroup>(root);

			if(lodGroup != null)
			{
				return lodGroup;
			}
			
			LOD[] collection = CombineLOD(root.transform);
			
			if(collection == null || collection.Length < 1)
			{
				return null;
			}
			
			lodGroup = root.AddComponent<LODGroup>();
			lodGroup.SetLODs(collection);
			
			return lodGroup;
		}
		
		/// <summary>
		/// A descendant with its own LODGroup is skipped. A transform whose name carries a height
		/// gives its whole subtree's renderers to that height, and Leave is called on it. Any other
		/// transform gives only its own renderers to DefaultCull. For example, a plain root with a
		/// mesh and a child "Body_LOD_60" yields levels 0.6 and 0.01.
		/// </summary>
		private static LOD[] CombineLOD(Transform self)
		{
			TransformLevelByLevel iterator = new TransformLevelByLevel(self, TraverseDepth.All);
			
			while(iterator.MoveNext())
			{
				Transform transform = iterator.Current;

				if(transform != self && UnityTools.TryComponent<LODGroup>(transform.gameObject))
				{
					iterator.Leave();
					continue;
				}
				
				float key;
				
				if(TryGetRelativeHeight(transform.name, out key))
				{
					bufferLOD.Combine(transform, false, key);

					iterator.Leave();
				}
				else
				{
					bufferLOD.Combine(transform, true, DefaultCull);
				}
			}
			
			iterator.Dispose();
			
			// Clearing leaves the shared buffer empty for the next call.
			return bufferLOD.ToArray(true);
		}

		/// <summary>
		/// Only names count here. The root (own renderers only, when self is set) and each direct
		/// child (whole subtree) join a level only if their name gives a height of at least 0.01.
		/// </summary>
		public static LOD[] ParseRootLOD(GameObject root, bool self)
		{
			if(root == null)
			{
				return Arrays<LOD>.Empty;
			}
			
			Transform transform = root.transform;

			if(self)
			{
				bufferLOD.Combine(transform, true);
			}
			
			for(int i = 0, count = transform.childCount; i < count; i++)
			{
				bufferLOD.Combine(transform.GetChild(i), false);
			}

			LOD[] retVal = bufferLOD.ToArray(false);
			
			bufferLOD.Clear();
	
			return retVal;
		}
		
		/// <summary>
		/// The height comes from the transform's name, or from DefaultCull when the name carries
		/// none.
		/// </summary>
		public static bool TryCreateLOD(Transform transform, bool shallow, out LOD retVal)
		{
			retVal = default(LOD);
			
			if(transform == null)
			{
				return false;
			}

			Renderer[] components = shallow ? transform.GetComponents<Renderer>() : transform.GetComponentsInChildren<Renderer>(true);
			
			if(components.Length <= 0)
			{
				return false;
			}

			retVal = DoCreateLOD(transform.name, components);
			
			return true;
		}
		
		public static float GetRelativeHeight(string name)
		{
			float relativeHeight;
			
			return TryGetRelativeHeight(name, out relativeHeight) ? relativeHeight : DefaultCull;
		}
		
		/// <summary>
		/// Finds "LOD_" anywhere in the name, in any case, and reads the digits that follow:
		/// "Rock_lod_75b" gives 0.75. Fails when no digit follows or when the digits overflow an
		/// int.
		/// </summary>
		public static bool TryGetRelativeHeight(string name, out float scale)
		{
			scale = 0;

			int idx = name.IndexOf(PrefixLOD, StringComparison.OrdinalIgnoreCase);

			if(idx < 0)
			{
				return false;
			}
			
			int length = 0;

			idx += prefixOffset;
			
			for(int i = idx, count = name.Length; i < count; i++, length++)
			{
				if(!char.IsDigit(name[i]))
				{
					break;
				}
			}
			
			if(length <= 0)
			{
				return false;
			}

			int value;
			
			if(!int.TryParse(name.Substring(idx, length), out value))
			{
				return false;
			}
			
			scale = value * 0.01f;
			
			return true;
		}
		
		private static LOD DoCreateLOD(string name, Renderer[] renderers)
		{
			return new LOD(GetRelativeHeight(name), renderers);
		}
		
		public static void PrintLOD(GameObject root, IList<LOD> collection)
		{
			string msg = string.Format("LOD of {0} [{1}]:", UnityTools.GetHierarchy(root.transform), collection.Count);

			for(int i = 0, countOfCollection = collection.Count; i < countOfCollection; i++)
			{
				LOD value = collection[i];

				msg += string.Format("\n[{3}]: Object:{2} Renderers: {1} H: {0}", value.screenRelativeTransitionHeight, value.renderers.TryCount(), UnityTools.GetHierarchy(UnityTools.TryTransform(value.renderers.GetByIndex(0)) ), i);
			}

			Debug.Log(msg, root);
		}
		
		/// <summary>
		/// With bestQuality set, forces level 0 on every group below, inactive ones included;
		/// otherwise passes -1, which returns each group to automatic selection.
		/// </summary>
		public static void ForceBestLOD(Transform transform, bool bestQuality)
		{
			if(transform == null)
			{
				return;
			}

			int ammount = bestQuality ? 0 : -1;
			
			List<LODGroup> groups = ListPool<LODGroup>.Lazy.Get();
			
			transform.gameObject.GetComponentsInChildren<LODGroup>(true, groups);
			
			for(int i = 0, count = groups.Count; i < count; i++)
			{
				groups[i].ForceLOD(ammount);
			}
			
			ListPool<LODGroup>.Lazy.Return(groups);
		}
	}
}
