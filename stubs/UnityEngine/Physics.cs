// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }

		public Vector3 normal { get; set; }

		public float distance { get; set; }

		public Collider collider { get; set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public bool isTrigger { get; set; }

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		protected Bounds WorldBounds(Vector3 center, Vector3 size)
		{
			var t = transform;
			var e = size * 0.5f;
			var b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (var i = 0; i < 8; i++)
			{
				var corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
				b.Encapsulate(t.TransformPoint(center + corner));
			}
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }

		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get { return WorldBounds(center, size); }
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }

		public float radius { get; set; } = 0.5f;

		public override Bounds bounds
		{
			get { return WorldBounds(center, Vector3.one * (radius * 2f)); }
		}
	}

	public class TerrainCollider : Collider
	{
		public TerrainData terrainData { get; set; }
	}

	public class Collider2D : Component
	{
		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }

		public bool useGravity { get; set; } = true;

		public Vector3 velocity { get; set; }
	}

	public class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			// The mask -1 covers every layer, where Unity's default mask skips the Ignore Raycast
			// layer.
			return Raycast(ray, out hitInfo, Mathf.Infinity, -1);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			var hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			return RaycastAll(ray, maxDistance, -1);
		}

		/// <summary>
		/// The enabled colliders of active objects on the mask's layers whose bounds the ray
		/// enters, nearest first.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			var hits = new System.Collections.Generic.List<RaycastHit>();
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Collider collider in go.GetComponents<Collider>())
				{
					// The ray is tested against axis-aligned bounds, not the collider's shape, so
					// spheres hit as boxes and normal stays zero; Unity tests the real shape.
					if (collider.enabled && collider.bounds.IntersectRay(ray, out float distance) && distance <= maxDistance)
						hits.Add(new RaycastHit { collider = collider, distance = distance, point = ray.GetPoint(distance) });
				}
			}
			// Hits come nearest first, while Unity returns RaycastAll hits in no set order.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask)
		{
			var hits = RaycastAll(ray, maxDistance, layerMask);
			var count = System.Math.Min(hits.Length, results.Length);
			System.Array.Copy(hits, results, count);
			return count;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return OverlapSphere(position, radius, -1);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			// Always empty, where Unity returns the colliders that overlap the sphere.
			return new Collider[0];
		}
	}
}
