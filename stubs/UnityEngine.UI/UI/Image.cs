// Stand-in for Unity's UI package (UnityEngine.UI).
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		public enum FillMethod
		{
			Horizontal,
			Vertical,
			Radial90,
			Radial180,
			Radial360
		}

		public enum Origin360
		{
			Bottom,
			Right,
			Top,
			Left
		}

		[SerializeField]
		private Sprite m_Sprite;

		[SerializeField]
		private Type m_Type = Type.Simple;

		[SerializeField]
		private FillMethod m_FillMethod = FillMethod.Radial360;

		[SerializeField]
		[Range(0, 1)]
		private float m_FillAmount = 1.0f;

		[SerializeField]
		private bool m_FillClockwise = true;

		[SerializeField]
		private int m_FillOrigin;

		private Sprite m_OverrideSprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value)
					return;
				m_Sprite = value;
				SetAllDirty();
			}
		}

		public Sprite overrideSprite
		{
			get { return m_OverrideSprite == null ? sprite : m_OverrideSprite; }
			set
			{
				if (m_OverrideSprite == value)
					return;
				m_OverrideSprite = value;
				SetAllDirty();
			}
		}

		public Type type
		{
			get { return m_Type; }
			// Unlike Unity, setting type here marks nothing dirty, and the fillAmount and
			// fillMethod setters below mark nothing dirty either.
			set { m_Type = value; }
		}

		public FillMethod fillMethod
		{
			get { return m_FillMethod; }
			set
			{
				if (m_FillMethod == value)
					return;
				m_FillMethod = value;
				m_FillOrigin = 0;
			}
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		public bool fillClockwise
		{
			get { return m_FillClockwise; }
			set { m_FillClockwise = value; }
		}

		public int fillOrigin
		{
			get { return m_FillOrigin; }
			set { m_FillOrigin = value; }
		}

		public float pixelsPerUnit
		{
			get
			{
				float spritePixelsPerUnit = 100;
				if (sprite)
					spritePixelsPerUnit = sprite.pixelsPerUnit;

				float referencePixelsPerUnit = 100;
				if (canvas)
					referencePixelsPerUnit = canvas.referencePixelsPerUnit;

				return spritePixelsPerUnit / referencePixelsPerUnit;
			}
		}

		public override void SetNativeSize()
		{
			if (overrideSprite != null)
			{
				var w = overrideSprite.rect.width / pixelsPerUnit;
				var h = overrideSprite.rect.height / pixelsPerUnit;
				rectTransform.anchorMax = rectTransform.anchorMin;
				rectTransform.sizeDelta = new Vector2(w, h);
				SetAllDirty();
			}
		}
	}
}
