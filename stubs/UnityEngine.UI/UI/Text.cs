// Stand-in for Unity's UI package (UnityEngine.UI).
namespace UnityEngine.UI
{
	public class Text : Graphic, ILayoutElement
	{
		[SerializeField]
		private Font m_Font;

		[SerializeField]
		private int m_FontSize = 14;

		[SerializeField]
		private FontStyle m_FontStyle = FontStyle.Normal;

		[SerializeField]
		private TextAnchor m_Alignment = TextAnchor.UpperLeft;

		[SerializeField]
		private float m_LineSpacing = 1f;

		[SerializeField]
		private bool m_RichText = true;

		[SerializeField]
		protected string m_Text = string.Empty;

		private TextGenerator m_TextCache;
		private TextGenerator m_TextCacheForLayout;

		public TextGenerator cachedTextGenerator
		{
			get { return m_TextCache ?? (m_TextCache = new TextGenerator()); }
		}

		public TextGenerator cachedTextGeneratorForLayout
		{
			get { return m_TextCacheForLayout ?? (m_TextCacheForLayout = new TextGenerator()); }
		}

		public Font font
		{
			get { return m_Font; }
			set
			{
				if (m_Font == value)
					return;
				m_Font = value;
				SetAllDirty();
			}
		}

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					if (string.IsNullOrEmpty(m_Text))
						return;
					m_Text = "";
					SetVerticesDirty();
				}
				else if (m_Text != value)
				{
					m_Text = value;
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}

		public bool supportRichText
		{
			get { return m_RichText; }
			set
			{
				if (m_RichText == value)
					return;
				m_RichText = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set
			{
				if (m_FontSize == value)
					return;
				m_FontSize = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public FontStyle fontStyle
		{
			get { return m_FontStyle; }
			set
			{
				if (m_FontStyle == value)
					return;
				m_FontStyle = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set
			{
				if (m_Alignment == value)
					return;
				m_Alignment = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public float lineSpacing
		{
			get { return m_LineSpacing; }
			set
			{
				if (m_LineSpacing == value)
					return;
				m_LineSpacing = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public float pixelsPerUnit
		{
			get
			{
				// Unity returns the font's size divided by fontSize for a non-dynamic font; this
				// stub always uses the canvas scale factor.
				var localCanvas = canvas;
				if (!localCanvas)
					return 1;
				return localCanvas.scaleFactor;
			}
		}

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			// Only these fields are filled, where Unity also sets pivot, overflow, best-fit and
			// other settings from the component.
			var settings = new TextGenerationSettings();
			settings.generationExtents = extents;
			settings.font = font;
			settings.fontSize = fontSize;
			settings.lineSpacing = lineSpacing;
			settings.richText = supportRichText;
			settings.scaleFactor = pixelsPerUnit;
			settings.fontStyle = fontStyle;
			settings.textAnchor = alignment;
			settings.color = color;
			return settings;
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		public virtual float minWidth
		{
			get { return 0; }
		}

		public virtual float preferredWidth
		{
			get
			{
				var settings = GetGenerationSettings(Vector2.zero);
				return cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, settings) / pixelsPerUnit;
			}
		}

		public virtual float flexibleWidth
		{
			get { return -1; }
		}

		public virtual float minHeight
		{
			get { return 0; }
		}

		public virtual float preferredHeight
		{
			get
			{
				var settings = GetGenerationSettings(new Vector2(rectTransform.rect.size.x, 0.0f));
				return cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, settings) / pixelsPerUnit;
			}
		}

		public virtual float flexibleHeight
		{
			get { return -1; }
		}

		public virtual int layoutPriority
		{
			get { return 0; }
		}
	}
}
