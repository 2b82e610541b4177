// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public sealed class Canvas : Behaviour
	{
		private float m_ScaleFactor = 1f;

		public RenderMode renderMode { get; set; }

		public Camera worldCamera { get; set; }

		public int sortingOrder { get; set; }

		public bool pixelPerfect { get; set; }

		public float referencePixelsPerUnit { get; set; } = 100f;

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = Mathf.Max(0.0001f, value); }
		}

		public bool isRootCanvas
		{
			get
			{
				var parent = transform.parent;
				return parent == null || parent.GetComponentInParent<Canvas>() == null;
			}
		}

		public Canvas rootCanvas
		{
			get
			{
				var root = this;
				for (var t = transform.parent; t != null; t = t.parent)
				{
					var canvas = t.GetComponent<Canvas>();
					if (canvas != null)
						root = canvas;
				}
				return root;
			}
		}

		public Rect pixelRect
		{
			get
			{
				if (renderMode != RenderMode.ScreenSpaceOverlay && worldCamera != null)
					return worldCamera.pixelRect;
				return new Rect(0f, 0f, Screen.width, Screen.height);
			}
		}
	}

	public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
	{
		private float m_Alpha = 1f;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp01(value); }
		}

		public bool interactable { get; set; } = true;

		public bool blocksRaycasts { get; set; } = true;

		public bool ignoreParentGroups { get; set; }

		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			return blocksRaycasts;
		}
	}

	public sealed class CanvasRenderer : Component
	{
		private float m_Alpha = 1f;

		private Color m_Color = Color.white;

		public void SetColor(Color color)
		{
			m_Color = color;
		}

		public void SetAlpha(float alpha)
		{
			m_Alpha = alpha;
		}

		public float GetAlpha()
		{
			return m_Alpha;
		}
	}

	public sealed class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
				return new Vector2(worldPoint.x, worldPoint.y);
			var p = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(p.x, p.y);
		}
	}
}
