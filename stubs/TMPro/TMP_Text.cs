// Stand-in for TextMesh Pro (TMPro).
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>
	/// Derives from Graphic here, while TextMesh Pro's TMP_Text derives from MaskableGraphic.
	/// </summary>
	public abstract class TMP_Text : Graphic
	{
		private string m_Text = string.Empty;
		private bool m_RichText = true;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (m_Text == value)
					return;
				m_Text = value ?? string.Empty;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public bool richText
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
	}

	public class TextMeshPro : TMP_Text
	{
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
