/*
 * Adds two cached helpers to the link store: a style cache and a CanvasGroup, each built on first
 * access and kept under a fixed key.
 */
namespace Brineria.Game.UI.Symbols {
	using UnityEngine;
	using Brineria.UI;
	using BRARIMEX.Utility;

	public class StyleLinks : UILinksStore {
		public StyleLinks() {

		}

		#region Extensions

		public StyleComponentCache Style { get { return this.RequireCacheObject("STYLE", x => new StyleComponentCache(x.GameObject)); } }


		/// <summary>
		/// Later reads return the cached CanvasGroup rather than querying the GameObject again.
		/// </summary>
		public CanvasGroup CanvasGroup { get { return this.RequireCacheObject("CANVAS-GROUP", x => x.GameObject.RequireComponent<CanvasGroup>()); } }


		#endregion
	}
}
