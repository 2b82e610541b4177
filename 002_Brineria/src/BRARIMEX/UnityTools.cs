namespace BRARIMEX
{
	using UnityEngine;
	using Object = UnityEngine.Object;

	namespace Utility {
	//=====================================================================================================================
	// UnityTools
	//=====================================================================================================================
	public static partial class UnityTools
	{
		/// <summary>
		/// Gets the height at the specified point.
		/// </summary>
		/// <param name="terrain">Terrain.</param>
		/// <param name="point">Point.</param>
		public static float GetHeight(this Terrain terrain, Vector3 point)
		{
			// SampleHeight is relative to the terrain's origin, so the terrain's y position is
			// added; a null or destroyed terrain gives 0.
			return terrain
				? terrain.SampleHeight(point) + terrain.GetPosition().y
				: 0.0f;
		}

		public static bool Raycast(this Terrain terrain, Ray ray, out RaycastHit hitInfo)
		{
			if (terrain == null)
			{
				hitInfo = default(RaycastHit);
				return false;
			}

			var xform = terrain.transform;

			// All terrains share one hidden collider, which is given this terrain's data and
			// transform just before each cast.
			var physics = LazyTerrainPhysics();
			physics.terrainData = terrain.terrainData;
			
			_terrainPhysicsTransform.position = xform.position;
			_terrainPhysicsTransform.rotation = xform.rotation;
			// lossyScale is copied into the collider's localScale; this matches only while the
			// collider object has no parent.
			_terrainPhysicsTransform.localScale = xform.lossyScale;
			
			// The overload without a distance casts with unlimited range.
			return physics.Raycast(ray, out hitInfo, float.PositiveInfinity);
		}

		public static bool Raycast(this Terrain terrain, Ray ray, out RaycastHit hitInfo, float distance)
		{
			if (terrain == null)
			{
				hitInfo = default(RaycastHit);
				return false;
			}

			var xform = terrain.transform;

			var physics = LazyTerrainPhysics();
			physics.terrainData = terrain.terrainData;
			
			_terrainPhysicsTransform.position = xform.position;
			_terrainPhysicsTransform.rotation = xform.rotation;
			_terrainPhysicsTransform.localScale = xform.lossyScale;

			return physics.Raycast(ray, out hitInfo, distance);
		}
		
		private static TerrainCollider LazyTerrainPhysics()
		{
			if (_terrainPhysics != null)
			{
				return _terrainPhysics;
			}

			// Placed on the ignore-raycast layer so ordinary scene raycasts do not hit the shared
			// collider.
			var terrainPhysics = new GameObject("#TerrainPhysics") { layer = Layers.IgnoreRaycast};
			_terrainPhysics = terrainPhysics.AddComponent(typeof(TerrainCollider)) as TerrainCollider;
			_terrainPhysicsTransform = terrainPhysics.transform;
			// Survives scene loads so one collider stays cached for the rest of the run.
			Object.DontDestroyOnLoad(terrainPhysics);
			return _terrainPhysics;
		}
		
		private static TerrainCollider _terrainPhysics;
		private static Transform _terrainPhysicsTransform;

		/// <summary>
		/// layer holds the layer number itself, as UnityLayer's int conversion gives it.
		/// </summary>
		public static void SetLayer(this GameObject gameObject, int layer, bool recursive)
		{
			if (!gameObject)
				return;

			gameObject.layer = layer;
			if (!recursive)
				return;

			foreach (Transform child in gameObject.transform)
			{
				SetLayer(child.gameObject, layer, true);
			}
		}
	}
	}
	
	#region struct UnityLayer value type
	/// <name>UnityLayer</name>
	/// <summary>
	/// Assign names to internal UnityLayer iD.
	/// </summary>
	public struct UnityLayer
	{
		public readonly int ID;

		public readonly string name;
		
		private UnityLayer(string layerName)
		{
			this.name = layerName;
			// NameToLayer returns -1 for an unknown name; the int conversion below passes that -1
			// on unchanged, and the mask conversion shifts by it, which C# takes as 31.
			this.ID = LayerMask.NameToLayer(layerName);
		}
		
		public static implicit operator int(UnityLayer value)
		{
			return value.ID;
		}
		
		public static implicit operator LayerMask(UnityLayer value)
		{
			// A mask selects a layer by its bit, so the index becomes 1<<index.
			return 1 << value.ID;
		}
		
		public static implicit operator UnityLayer(string layerName)
		{
			return new UnityLayer(layerName);
		}
	}
	#endregion // UnityLayer


	#region struct UnityLevel value type
	/// <name>UnityLevel</name>
	/// <summary>
	/// Optional assigned names to UnityScene levels
	/// </summary>
	public struct UnityLevel
	{
		public readonly string name;
		
		/// <summary>
		/// Only stores the name; nothing checks that a scene with that name exists.
		/// </summary>
		private UnityLevel(string layerName)
		{
			name = layerName;
		}
		
		public static implicit operator string(UnityLevel value)
		{
			return value.name;
		}
		
		public static implicit operator UnityLevel(string layerName)
		{
			return new UnityLevel(layerName);
		}
	}
	#endregion // UnityLevel
}
