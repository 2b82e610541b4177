// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public enum NavMeshPathStatus
	{
		PathComplete = 0,
		PathPartial = 1,
		PathInvalid = 2
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }

		public float distance { get; set; }
	}

	public sealed class NavMeshPath
	{
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

		public void ClearCorners()
		{
			status = NavMeshPathStatus.PathInvalid;
		}
	}

	public static class NavMesh
	{
		public static float avoidancePredictionTime { get; set; } = 2f;

		/// <summary>
		/// Like FindClosestEdge, this always fails with an infinite hit, as this stub holds no
		/// navigation mesh; Unity searches the baked mesh.
		/// </summary>
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity), distance = Mathf.Infinity };
			return false;
		}

		public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit { position = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity), distance = Mathf.Infinity };
			return false;
		}

		/// <summary>
		/// Always returns false and leaves the path invalid, where Unity computes a path over the
		/// baked mesh.
		/// </summary>
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.ClearCorners();
			return false;
		}

		public static int GetAreaFromName(string areaName)
		{
			switch (areaName)
			{
				case "Walkable":
					return 0;
				case "Not Walkable":
					return 1;
				case "Jump":
					return 2;
				default:
					return -1;
			}
		}
	}

	public sealed class NavMeshAgent : Behaviour
	{
		private Vector3 m_Destination;

		public float speed { get; set; } = 3.5f;

		public float angularSpeed { get; set; } = 120f;

		public float acceleration { get; set; } = 8f;

		public float stoppingDistance { get; set; }

		public int areaMask { get; set; } = -1;

		public bool autoBraking { get; set; } = true;

		public bool updatePosition { get; set; } = true;

		public bool updateRotation { get; set; } = true;

		public Vector3 velocity { get; set; }

		public Vector3 desiredVelocity
		{
			get { return Vector3.zero; }
		}

		public Vector3 nextPosition
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public bool isStopped { get; set; }

		public bool isOnNavMesh
		{
			get { return false; }
		}

		public bool hasPath
		{
			get { return false; }
		}

		public bool pathPending
		{
			get { return false; }
		}

		public float remainingDistance
		{
			get { return 0f; }
		}

		public NavMeshPathStatus pathStatus
		{
			get { return NavMeshPathStatus.PathInvalid; }
		}

		/// <summary>
		/// The target is stored, but the agent never moves and false comes back; Unity starts path
		/// finding here.
		/// </summary>
		public bool SetDestination(Vector3 target)
		{
			m_Destination = target;
			return false;
		}

		public bool SetPath(NavMeshPath path)
		{
			return false;
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			velocity = Vector3.zero;
			return false;
		}

		public void ResetPath()
		{
			velocity = Vector3.zero;
		}

		public void Stop()
		{
			isStopped = true;
			velocity = Vector3.zero;
		}

		public void Resume()
		{
			isStopped = false;
		}
	}

	public sealed class NavMeshObstacle : Behaviour
	{
	}
}
