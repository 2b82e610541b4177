// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public sealed class Font : Object
	{
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Vector4 tangent;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;

		public static UIVertex simpleVert = new UIVertex
		{
			position = Vector3.zero,
			normal = Vector3.back,
			tangent = new Vector4(1f, 0f, 0f, -1f),
			color = new Color32(255, 255, 255, 255),
			uv0 = Vector2.zero,
			uv1 = Vector2.zero
		};
	}

	public struct TextGenerationSettings
	{
		public Font font;
		public Color color;
		public int fontSize;
		public float lineSpacing;
		public bool richText;
		public float scaleFactor;
		public FontStyle fontStyle;
		public TextAnchor textAnchor;
		public Vector2 generationExtents;
	}

	public sealed class TextGenerator
	{
		private const float k_AdvanceFactor = 0.5f;

		private readonly List<UIVertex> m_Verts = new List<UIVertex>();

		public void Invalidate()
		{
			m_Verts.Clear();
		}

		private static string[] Lines(string str)
		{
			return (str ?? string.Empty).Split('\n');
		}

		/// <summary>
		/// Width is estimated here from the character count of the longest line, not from the
		/// font's glyphs as in Unity; a longest line of 10 characters at fontSize 20 gives 10 * 20
		/// * 0.5 = 100.
		/// </summary>
		public float GetPreferredWidth(string str, TextGenerationSettings settings)
		{
			var width = 0;
			foreach (var line in Lines(str))
				width = Math.Max(width, line.Length);
			return width * settings.fontSize * k_AdvanceFactor * Scale(settings);
		}

		public float GetPreferredHeight(string str, TextGenerationSettings settings)
		{
			var spacing = settings.lineSpacing > 0f ? settings.lineSpacing : 1f;
			return Lines(str).Length * settings.fontSize * spacing * Scale(settings);
		}

		private static float Scale(TextGenerationSettings settings)
		{
			return settings.scaleFactor > 0f ? settings.scaleFactor : 1f;
		}

		/// <summary>
		/// This stub always yields an empty list, since nothing adds to m_Verts, while Unity
		/// returns the vertices of the last generated text.
		/// </summary>
		public void GetVertices(List<UIVertex> vertices)
		{
			vertices.Clear();
			vertices.AddRange(m_Verts);
		}
	}
}
