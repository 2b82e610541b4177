// Stand-in for Unity's UI package (UnityEngine.UI).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[ExecuteInEditMode]
	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		[SerializeField]
		private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		[SerializeField]
		private Vector2 m_EffectDistance = new Vector2(1f, -1f);

		[SerializeField]
		private bool m_UseGraphicAlpha = true;

		public Color effectColor
		{
			get { return m_EffectColor; }
			set { m_EffectColor = value; }
		}

		/// <summary>
		/// Stores the value unclamped and marks nothing dirty; Unity's setter clamps each component
		/// to ±600 and dirties the graphic's vertices.
		/// </summary>
		public Vector2 effectDistance
		{
			get { return m_EffectDistance; }
			set { m_EffectDistance = value; }
		}

		protected List<UIVertex> ShadowOf(List<UIVertex> verts, Color32 color, float x, float y)
		{
			var shadows = new List<UIVertex>(verts.Count);
			for (var i = 0; i < verts.Count; ++i)
			{
				var shadow = verts[i];
				shadow.position = shadow.position + new Vector3(x, y, 0f);
				var newColor = color;
				if (m_UseGraphicAlpha)
					newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
				shadow.color = newColor;
				shadows.Add(shadow);
			}
			return shadows;
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			var original = new List<UIVertex>();
			vh.GetUIVertexStream(original);
			var output = ShadowOf(original, effectColor, effectDistance.x, effectDistance.y);
			output.AddRange(original);
			vh.Clear();
			vh.AddUIVertexTriangleStream(output);
		}
	}

	public class Outline : Shadow
	{
		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			var original = new List<UIVertex>();
			vh.GetUIVertexStream(original);
			var output = new List<UIVertex>();
			output.AddRange(ShadowOf(original, effectColor, effectDistance.x, effectDistance.y));
			output.AddRange(ShadowOf(original, effectColor, effectDistance.x, -effectDistance.y));
			output.AddRange(ShadowOf(original, effectColor, -effectDistance.x, effectDistance.y));
			output.AddRange(ShadowOf(original, effectColor, -effectDistance.x, -effectDistance.y));
			output.AddRange(original);
			vh.Clear();
			vh.AddUIVertexTriangleStream(output);
		}
	}

	/// <summary>
	/// Empty in this stub, so it clips nothing, unlike Unity's stencil-based Mask.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour
	{
	}

	public class RawImage : Graphic
	{
		[SerializeField]
		private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Rect uvRect
		{
			get { return m_UVRect; }
			set
			{
				if (m_UVRect == value)
					return;
				m_UVRect = value;
				SetVerticesDirty();
			}
		}
	}

	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		[SerializeField]
		protected float m_ScaleFactor = 1;

		/// <summary>
		/// Only stored in this stub; nothing applies it to the Canvas as Unity's CanvasScaler does.
		/// </summary>
		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = Mathf.Max(0.01f, value); }
		}
	}
}
