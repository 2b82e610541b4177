using Brineria.UI.uGUI;
using UnityEngine;

namespace Brineria.UI
{
	/// <summary>
	/// Holds one 3D model inside a UI rect; a new model replaces and destroys the previous one.
	/// </summary>
	public class RectView3D : uGUIElement
	{
		protected GameObject activeView;

		public void SetNextView(GameObject next)
		{
			if (activeView == next)
			{
				return;
			}

			if (activeView)
			{
				Destroy(activeView);
			}

			activeView = next;
			if (next)
			{
				var nextTransform = next.transform;
				nextTransform.SetParent(transform, false);
				nextTransform.localPosition = Vector3.zero;
			}

			SetDirty();
		}

		public void CleanView()
		{
			SetNextView(null);
		}

		/// <summary>
		/// Scales the model so that its rendered bounds fit the rect.
		/// </summary>
		public void Resize()
		{
			var rectTransform = RectTransform;
			if (!activeView || !rectTransform)
			{
				return;
			}

			var renderers = activeView.GetComponentsInChildren<Renderer>(true);
			if (renderers.Length == 0)
			{
				return;
			}

			var bounds = renderers[0].bounds;
			for (int i = 1; i < renderers.Length; i++)
			{
				bounds.Encapsulate(renderers[i].bounds);
			}

			var size = bounds.size;
			if (size.x <= 0f || size.y <= 0f)
			{
				return;
			}

			var rect = rectTransform.rect;
			var scale = Mathf.Min(rect.width / size.x, rect.height / size.y);
			activeView.transform.localScale = activeView.transform.localScale * scale;
		}
	}
}
