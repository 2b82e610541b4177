/*
 * Gives one IUIText surface over a Unity Text, a TextMeshPro label, or both. Reads prefer
 * TextMeshPro, while writes go to every assigned component.
 */
using BRARIMEX;
using UG = UnityEngine;
using UI = UnityEngine.UI;
using TMP = TMPro;
using Brineria.UI;

namespace Brineria.Game.UI
{
	public class ConditionalText : UG.MonoBehaviour, IUIText
	{
		public UG.UI.Text unityText;
		public TMP.TextMeshProUGUI textMeshPro;
		
		public string Text
		{
			get
			{
				// Unity's object truth test also skips a destroyed component. The getter returns
				// null when neither component is set.
				if (this.textMeshPro) return this.textMeshPro.text;
				if (this.unityText) return this.unityText.text;
				return null;
			}
			set
			{
				if (this.textMeshPro) this.textMeshPro.text = value;
				if (this.unityText) this.unityText.text = value;
			}
		}

		public bool RichText
		{
			get
			{
				if (this.textMeshPro) return this.textMeshPro.richText;
				if (this.unityText) return this.unityText.supportRichText;
				return false;
			}
			set
			{
				if (this.textMeshPro) this.textMeshPro.richText = value;
				if (this.unityText) this.unityText.supportRichText = value;
			}
		}
	}

}
