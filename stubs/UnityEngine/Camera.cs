// Stand-in for the Unity engine (UnityEngine).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public sealed class Camera : Behaviour
	{
		private static readonly List<Camera> s_Cameras = new List<Camera>();

		private Matrix4x4? m_ProjectionMatrix;
		private Matrix4x4? m_WorldToCameraMatrix;

		public Camera()
		{
			s_Cameras.Add(this);
		}

		public float fieldOfView { get; set; } = 60f;

		public float nearClipPlane { get; set; } = 0.3f;

		public float farClipPlane { get; set; } = 1000f;

		public float orthographicSize { get; set; } = 5f;

		public bool orthographic { get; set; }

		public float depth { get; set; }

		public int cullingMask { get; set; } = -1;

		public bool useOcclusionCulling { get; set; } = true;

		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

		public RenderTexture targetTexture { get; set; }

		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>
		/// This is always scaled by the Screen size, even when targetTexture is set, whereas Unity
		/// uses the render texture's size in that case.
		/// </summary>
		public Rect pixelRect
		{
			get
			{
				var r = rect;
				float w = Screen.width, h = Screen.height;
				return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
			}
			set
			{
				float w = Screen.width, h = Screen.height;
				rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		public int pixelWidth
		{
			get { return (int)pixelRect.width; }
		}

		public int pixelHeight
		{
			get { return (int)pixelRect.height; }
		}

		public float aspect
		{
			get
			{
				var r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_ProjectionMatrix.HasValue)
					return m_ProjectionMatrix.Value;
				if (orthographic)
					return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { m_ProjectionMatrix = value; }
		}

		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (m_WorldToCameraMatrix.HasValue)
					return m_WorldToCameraMatrix.Value;
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
			set { m_WorldToCameraMatrix = value; }
		}

		public void ResetProjectionMatrix()
		{
			m_ProjectionMatrix = null;
		}

		public static Camera main
		{
			get
			{
				for (var i = 0; i < s_Cameras.Count; i++)
				{
					var camera = s_Cameras[i];
					if (camera != null && camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
						return camera;
				}
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				s_Cameras.RemoveAll(c => c == null);
				return s_Cameras.FindAll(c => c.isActiveAndEnabled).ToArray();
			}
		}

		/// <summary>
		/// This does nothing here, whereas Unity renders the camera's view when it is called.
		/// </summary>
		public void Render()
		{
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var view = worldToCameraMatrix.MultiplyPoint(position);
			var clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			var w = clip.w != 0f ? clip.w : 1f;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			var inverse = (projectionMatrix * worldToCameraMatrix).inverse;
			var ndcX = position.x * 2f - 1f;
			var ndcY = position.y * 2f - 1f;
			var near = inverse.MultiplyPoint(new Vector3(ndcX, ndcY, -1f));
			var far = inverse.MultiplyPoint(new Vector3(ndcX, ndcY, 1f));
			var viewNear = worldToCameraMatrix.MultiplyPoint(near);
			var viewFar = worldToCameraMatrix.MultiplyPoint(far);
			var depthNear = -viewNear.z;
			var depthFar = -viewFar.z;
			var t = depthFar != depthNear ? (position.z - depthNear) / (depthFar - depthNear) : 0f;
			return near + (far - near) * t;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var v = WorldToViewportPoint(position);
			var r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			var r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			var origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			var end = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(origin, (end - origin).normalized);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
