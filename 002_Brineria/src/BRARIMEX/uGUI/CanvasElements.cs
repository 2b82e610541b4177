/*
 * Groups the ICanvasElement components found on one transform, or on it and its children when
 * recursive is set, and acts as a single ICanvasElement over them. Update refills the cached list,
 * and the constructors call it once, so components added later need another Update. After
 * SubscribeForLayoutRebuild registers the group with Unity's CanvasUpdateRegistry, Rebuild
 * forwards the update stage to each live element.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using BRARIMEX;
using BRARIMEX.Utility;





namespace BRARIMEX.uGUI {
	public class CanvasElements : ICanvasElement {
		protected List<ICanvasElement> canvasElements;
		public Transform transform;
		public bool recursive;

		/// <summary>
		/// Transform을 캐슁해서 되도록이면 bool을 제외하고 UI를 생성해서 이 생성자로 사용하지 마세요.
		/// <param name="recursive">찾은 자식까지 ICanvasElement를 찾습니다.</param>
		/// </summary>
		public CanvasElements(Component component, bool recursive = false) {
			this.recursive = recursive;

			// With a null component, transform and the list both stay null, so IsDestroyed reports
			// true and Rebuild does nothing.
			if (component == null) { return; }

			this.transform = component.transform;
			Update();
		}

		/// <summary>
		/// GameObject를 캐슁해서 되도록이면 bool을 제외하고 UI를 생성해서 이 생성자로 사용하지 마세요.
		/// <param name="recursive">찾은 자식까지 ICanvasElement를 찾습니다.</param>
		/// </summary>
		public CanvasElements(GameObject gameObject, bool recursive = false) {
			this.recursive = recursive;

			if (gameObject == null) { return; }

			this.transform = gameObject.transform;
			Update();
		}

		#region ICanvasElement
		Transform ICanvasElement.transform {
			get {
				return transform;
			}
		}

		public void Update() {
			if (canvasElements != null) {
				canvasElements.Clear();
			} else {
				canvasElements = new List<ICanvasElement>();
			}

			if (recursive) {
				BRARIMEX.Utility.UnityTools.GetComponentsInChildrenOfType(transform, true, canvasElements);
			} else {
				BRARIMEX.Utility.UnityTools.GetComponentsOfType(transform, canvasElements);
			}
		}

		public void SubscribeForLayoutRebuild() {
			CanvasUpdateRegistry.RegisterCanvasElementForLayoutRebuild(this);
		}

		public void Rebuild(CanvasUpdate executing) {
			if (canvasElements == null) { return; }

			// Null or destroyed elements are skipped rather than removed, so the list keeps them
			// until the next Update.
			for (int i = 0, max = canvasElements.Count; i < max; i++) {
				var element = canvasElements[i];

				if (element == null) { continue; }
				if (element.IsDestroyed()) { continue; }

				element.Rebuild(executing);
			}
		}

		public void LayoutComplete() { }

		public void GraphicUpdateComplete() { }

		public bool IsDestroyed() {
			return canvasElements == null || transform == null;
		}
		#endregion ICanvasElement
	}
}
