using System;
using Brineria.Game.UI;
using UnityEngine;

namespace Brineria.UI
{
	/// <summary>
	/// Creates the UI wrappers that links stores cache by object.
	/// </summary>
	public static class UIFactory
	{
		public static readonly Func<GameObject, IUIText> GetTextFunc = GetText;

		/// <summary>
		/// A text component of the object itself when it has one; a plain or TextMeshPro text gets a
		/// ConditionalText wrapper bound to it.
		/// </summary>
		private static IUIText GetText(GameObject target)
		{
			if (!target)
			{
				return null;
			}

			var text = target.GetComponent(typeof(IUIText)) as IUIText;
			if (text != null)
			{
				return text;
			}

			var unityText = target.GetComponent<UnityEngine.UI.Text>();
			var textMeshPro = target.GetComponent<TMPro.TextMeshProUGUI>();
			if (!unityText && !textMeshPro)
			{
				return null;
			}

			var wrapper = target.AddComponent<ConditionalText>();
			wrapper.unityText = unityText;
			wrapper.textMeshPro = textMeshPro;
			return wrapper;
		}
	}
}
