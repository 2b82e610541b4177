// Stand-in for Unity's UI package (UnityEngine.UI).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(CanvasRenderer))]
	[RequireComponent(typeof(RectTransform))]
	[ExecuteInEditMode]
	public abstract class Graphic : UIBehaviour, ICanvasElement
	{
		[SerializeField]
		private Color m_Color = Color.white;

		[SerializeField]
		private bool m_RaycastTarget = true;

		private RectTransform m_RectTransform;
		private CanvasRenderer m_CanvasRenderer;
		private Canvas m_Canvas;

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color == value)
					return;
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public RectTransform rectTransform
		{
			get { return m_RectTransform ?? (m_RectTransform = transform as RectTransform); }
		}

		public Canvas canvas
		{
			get
			{
				if (m_Canvas == null)
					m_Canvas = GetComponentInParent<Canvas>();
				return m_Canvas;
			}
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				if (m_CanvasRenderer == null)
					m_CanvasRenderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
				return m_CanvasRenderer;
			}
		}

		public virtual void SetAllDirty()
		{
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		/// <summary>
		/// The three dirty methods are empty here, so property changes never rebuild layout, mesh
		/// or material; Unity queues the graphic with the layout rebuilder and the canvas update
		/// registry.
		/// </summary>
		public virtual void SetLayoutDirty()
		{
		}

		public virtual void SetVerticesDirty()
		{
		}

		public virtual void SetMaterialDirty()
		{
		}

		protected override void OnRectTransformDimensionsChange()
		{
		}

		protected override void OnTransformParentChanged()
		{
			base.OnTransformParentChanged();
			GraphicRegistry.UnregisterGraphicForCanvas(m_Canvas, this);
			m_Canvas = null;
			if (IsActive())
				GraphicRegistry.RegisterGraphicForCanvas(canvas, this);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			GraphicRegistry.RegisterGraphicForCanvas(canvas, this);
			SetAllDirty();
		}

		protected override void OnDisable()
		{
			GraphicRegistry.UnregisterGraphicForCanvas(canvas, this);
			base.OnDisable();
		}

		public virtual void SetNativeSize()
		{
		}

		/// <summary>
		/// Empty here; Unity pushes the rebuilt mesh and material to the CanvasRenderer.
		/// </summary>
		public virtual void Rebuild(CanvasUpdate update)
		{
		}

		public virtual void LayoutComplete()
		{
		}

		public virtual void GraphicUpdateComplete()
		{
		}

		protected virtual void OnPopulateMesh(Mesh m)
		{
			m.Clear();
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			var r = rectTransform.rect;
			var v = new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);

			Color32 color32 = color;
			vh.Clear();
			vh.AddVert(new Vector3(v.x, v.y, 0f), color32, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(v.x, v.w, 0f), color32, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(v.z, v.w, 0f), color32, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(v.z, v.y, 0f), color32, new Vector2(1f, 0f));

			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
	}
}
