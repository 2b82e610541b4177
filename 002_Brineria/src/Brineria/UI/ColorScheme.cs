/*
 * Resolves UI colors from styles made of named states, each holding named events that map to a
 * color, with all name matching ordinal and case-insensitive. A style can be a plain ColorStyle or
 * an asset that wraps one and points at a base asset. The extension methods walk that base chain
 * starting from the most derived level. ColorStyleTools gathers IStyleComponent objects under a
 * component, and StyleComponentCache keeps such a set to push a state or event name to each
 * member.
 */
using UnityEngine;
using System.Collections.Generic;

using BRARIMEX.Collections;
using BRARIMEX.Extensions;

namespace Brineria.UI {
	public class ColorStyleScriptable : ScriptableObject, IComplexColorStyle {
		
		#region objects
		[SerializeField]
		protected ColorStyleScriptable baseColorStyle;
		
		[SerializeField]
		protected ColorStyle colorStyle;
		#endregion
	
		#region public
		ColorStyle IComplexColorStyle.ColorStyle { get { return colorStyle; } }
		IComplexColorStyle IComplexColorStyle.BaseColorStyle { get { return baseColorStyle; } }
		
		public ColorStyle ColorStyle { 
			get { return colorStyle; } 
			set { colorStyle = value; } 
		}
		
		public ColorStyleScriptable BaseColorStyle {
			get { return baseColorStyle; }
			set { 
				// Only a direct self-reference is refused; a longer loop through other assets is
				// not checked.
				if (value != this) {
					baseColorStyle = value;
				}
			}
		}
		#endregion
	}

	[System.Serializable]
	public class ColorEvent {
		
		#region static
		public static readonly string NORMAL = "normal";
		public static readonly string HOVER = "hover";
		public static readonly string PRESS = "press";
		
		/// <summary>
		/// Press outranks hover, and a missing listener gives NORMAL.
		/// </summary>
		public static string ResolveEventType(uGUI.uGUIEventListener source) {
			if (!source) { return NORMAL; }

			if (source.IsDown) { return PRESS; }
			if (source.IsOver) { return HOVER; }
			
			return NORMAL;
		}
		#endregion
		
		#region objects
		[SerializeField]
		protected string eventType = NORMAL;

		[SerializeField]
		protected Color color = Color.white;
		#endregion
		
		#region public
		public string EventType {
			get { return eventType; }
			set { eventType = value; }
		}
		
		public Color Color {
			get { return color; }
			set { color = value; }
		}
		#endregion
	}
	
	[System.Serializable]
	public class ColorState {


		
		#region static
		public static readonly string NORMAL = "normal";
		public static readonly string ACTIVE = "active";
		public static readonly string DISABLED = "disabled";
		
		public static bool AreEqual(string x, string y) {
			return System.String.Equals(
				x, y, 
				System.StringComparison.OrdinalIgnoreCase
			);
		}
		#endregion
		
		#region objects
		public string stateType;
		public ColorEvent[] colorEvents;
		#endregion
		
		#region constructor
		public ColorState () {
			this.stateType = NORMAL;
		}	
		#endregion
		
		#region public
		/// <summary>
		/// The first case-insensitive match wins; a null array or no match gives null.
		/// </summary>
		public ColorEvent GetColorEvent(string eventType) {
			if (colorEvents == null) { return null; }
			
			for (int i = 0, iLen = colorEvents.Length; i < iLen; i++) {
				var elem = colorEvents[i];
				
				if (System.String.Equals(eventType, elem.EventType, System.StringComparison.OrdinalIgnoreCase)) {
					return elem;
				}
			}
			
			return null;
		}
		#endregion
	}
	
	[System.Serializable]
	public class ColorStyle : IComplexColorStyle {
		#region static
		#endregion
		
		#region objects
		public ColorState[] colorStates;
		#endregion
		
		#region public
		ColorStyle IComplexColorStyle.ColorStyle { get { return this; } }
		/// <summary>
		/// A plain style has no base, so chain walks stop after it.
		/// </summary>
		IComplexColorStyle IComplexColorStyle.BaseColorStyle { get { return null; } }
		
		public ColorState GetColorState(string stateType) {
			if (colorStates == null) { return null; }

			for (int i = 0, iLen = colorStates.Length; i < iLen; i++) {
				var elem = colorStates[i];
				
				if (elem == null) { continue; }
				
				if (System.String.Equals(stateType, elem.stateType, System.StringComparison.OrdinalIgnoreCase)) { 
					return elem; 
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// If the first state with a matching name lacks the event, later states with the same name
		/// are still searched, so duplicate state entries can supply events for each other.
		/// </summary>
		public ColorEvent GetColorEvent(string stateType, string eventType) {
			if (colorStates.IsNullOrEmpty()) { return null; }
			
			for (int i = 0, iLen = colorStates.Length; i < iLen; i++) {
				var elem = colorStates[i];
				
				if (elem == null) { continue; }
				
				if (System.String.Equals(stateType, elem.stateType, System.StringComparison.OrdinalIgnoreCase)) { 
					var cevent = elem.GetColorEvent(eventType);

					if (cevent != null) { 
						return cevent;
					}
				}
			}
			
			return null;
		}
		#endregion
	}
	
	public static class ColorStyleExtensions {	
		/// <summary>
		/// Falls back once at each level of lookup: a missing state becomes the normal state, and a
		/// missing event becomes the normal event. For state "disabled" and event "hover", a style
		/// with no disabled state anywhere in its chain is read as normal/hover, then as
		/// normal/normal. Asking for normal itself returns null at once when it is missing.
		/// </summary>
		public static Color? GetColorOrNormal(this IComplexColorStyle complexStyle, string stateType, string eventType) {
			if (complexStyle == null) { return null; }
		
			ColorState colorState = complexStyle.GetColorState(stateType);
			
			// try to find the normal state
			if (colorState == null) {
				if (System.String.Equals(stateType, ColorState.NORMAL, System.StringComparison.OrdinalIgnoreCase)) {
					return null;
				}
				
				colorState = complexStyle.GetColorState(ColorState.NORMAL);
			}
			
			if (colorState == null) { return null; }
			
			var colorEvent = colorState.GetColorEvent(eventType);
			
			// try to find the normal event
			if (colorEvent == null) {
				if (System.String.Equals(eventType, ColorEvent.NORMAL, System.StringComparison.OrdinalIgnoreCase)) {
					return null;
				}
				
				colorEvent = colorState.GetColorEvent(ColorEvent.NORMAL);
			}
			
			if (colorEvent != null) {
				return colorEvent.Color;
			}

			return null;
		}
		
		/// <summary>
		/// No fallback here: the chain is walked until one level has both the state and the event.
		/// </summary>
		public static Color? GetColor(this IComplexColorStyle complexStyle, string stateType, string eventType) {
			var cevent = complexStyle.GetColorEvent(stateType, eventType);
			
			if (cevent == null) { return null; }
			return cevent.Color;
		}
		
		public static bool TryGetColor(this IComplexColorStyle complexStyle, string stateType, string eventType, out Color color) {
			var cevent = complexStyle.GetColorEvent(stateType, eventType);
			
			if (cevent == null) { 
				// Failure still sets white, so the out value is defined either way.
				color = Color.white;
				return false; 
			}
			
			color = cevent.Color;
			return true;
		}


		/// <summary>
		/// The first level holding the state wins even if it lacks the wanted event, so in
		/// GetColorOrNormal a derived state hides the base's state of the same name.
		/// </summary>
		public static ColorState GetColorState(this IComplexColorStyle complexStyle, string stateType) {
			while (complexStyle != null) {
				var style = complexStyle.ColorStyle;
			
				if (style != null) {			
					var colorState = style.GetColorState(stateType);
					
					if (colorState != null) { return colorState; }
				}
				
				complexStyle = complexStyle.BaseColorStyle;
			}
			
			return null;
		}
		
		/// <summary>
		/// Unlike GetColorState, a level whose state lacks the event falls through to the base, so
		/// events merge across the chain.
		/// </summary>
		public static ColorEvent GetColorEvent(this IComplexColorStyle complexStyle, string stateType, string eventType) {
			while (complexStyle != null) {
				var style = complexStyle.ColorStyle;
			
				var cevent = style.GetColorEvent(stateType, eventType);

				if (cevent != null) { return cevent; }
					
				complexStyle = complexStyle.BaseColorStyle;
			}
			
			return null;
		}
		
	}
	
	public static class ColorStyleTools {
		#region static
		/// <summary>
		/// Shared scratch list, cleared before and after each use.
		/// </summary>
		private static readonly List<IStyleComponent> Cache = new List<IStyleComponent> (); 
		#endregion

		public static List<IStyleComponent> GetStyleComponents(Component component, bool recursive = true) {
			if (component == null) { return null; }
			
			// Unity includes the component's own GameObject here, and the true argument adds
			// inactive descendants.
			var components = component.GetComponentsInChildren(typeof(IStyleComponent), true);
			
			if (components == null || components.Length < 1) { return null; } 
			
			var retVal = new List<IStyleComponent> (components.Length);
			
			for (int i = 0, iLen = components.Length; i < iLen; i++) {
				retVal.Add(components[i] as IStyleComponent);
			}
			
			return retVal;
		}
		
		/// <summary>
		/// Appends to retVal without clearing it first.
		/// </summary>
		public static void GetStyleComponents(Component component, IList<IStyleComponent> retVal, bool recursive = true) {
			if (component == null) { return; }
			
			var components = component.GetComponentsInChildren(typeof(IStyleComponent), true);

			if (components == null || components.Length < 1) { return; }
			
			retVal.EnsureCapacity (components.Length);
			
			for (int i = 0, iLen = components.Length; i < iLen; i++) {
				retVal.Add(components[i] as IStyleComponent);
			}
		}
		
		public static void SetColorStyleState(IList<IStyleComponent> components, string colorState) {
			components.ForEach(x => x.SetState(colorState));
		}
		
		/// <summary>
		/// Gathers the components anew on every call, reusing Cache instead of allocating a new
		/// list.
		/// </summary>
		public static void SetColorStyleStateSlow(GameObject gameObject, string colorState, bool recursive = true) {
			Cache.Clear();
			
			GetStyleComponents(gameObject.transform, Cache, recursive);
			
			Cache.ForEach(x => x.SetState(colorState));
			
			Cache.Clear();			
		}
	}
	
	/// <summary>
	/// Set of style components gathered from a root Component or GameObject, plus any added by
	/// hand, which all receive state and event names together.
	/// </summary>
	public class StyleComponentCache {
		protected object root;
		protected HashSet<IStyleComponent> cache;
	
		public StyleComponentCache () : this(null) {
		}
		
		public StyleComponentCache (object root) {
			this.root = root;
			// Collects at once; with a null root the set stays null until it is created lazily or
			// a new Root is set.
			Update();
		}
		
		public HashSet<IStyleComponent> Cache { 
			get { return cache; }
		}
		
		public HashSet<IStyleComponent> LazyCache { 
			get { return this.cache ?? (this.cache = new HashSet<IStyleComponent> ()); }
		}
		
		/// <summary>
		/// Uses == on strings, which is ordinal and case-sensitive, unlike the color lookups; an
		/// empty set gives false.
		/// </summary>
		public bool IsInState(string state) {
			var cache = this.LazyCache;
		
			foreach (var item in cache) {
				if (item.ActiveState == state) { return true; }
			}
			
			return false;
		}
		
		public object Root {
			get { return root; }
			set { 
				if (root == value) { return; }
				
				root = value;
				// Re-collecting clears the set, so components given to Add are dropped.
				Update();
			}
		}
		
		public void Add(IStyleComponent styleComponent) {
			this.LazyCache.Add(styleComponent);
		}
		
		public void SetState(string styleState) {
			// Does nothing until components have been collected or the lazy set has been created.
			if (cache == null) { return; }
			
			var itr = cache.Enumerate();
			
			while (itr.MoveNext()) {
				var item = itr.Current;

				if (item != null) {
					item.SetState(styleState);
				}
			}
		}
		
		public void SetEvent(string uiStyleEvent) {
			if (cache == null) { return; }
			
			var itr = cache.Enumerate();
			
			while (itr.MoveNext()) {
				var item = itr.Current;
				
				if (item != null) {
					item.SetEvent(uiStyleEvent);
				}
			}		
		}
		
		// Updates the cache by going through the root, eg component or gameobject
		public void Update() {
			if (cache != null) {
				cache.Clear();
			}
			
			// Roots of any other type leave the set empty.
			if (root == null) { return; }

			if (root is Component) {
				Populate(ColorStyleTools.GetStyleComponents(root as Component));
			}
			else if (root is GameObject) {
				Populate(ColorStyleTools.GetStyleComponents((root as GameObject).transform));
			}
		}
		
		/// <summary>
		/// The set drops duplicates, so a component listed twice is notified once.
		/// </summary>
		private void Populate(List<IStyleComponent> components) {
			if (components == null) { return; }
				
			if (cache == null) {
				cache = new HashSet<IStyleComponent> (components);
			}
			else for (int i = 0, iLen = components.Count; i < iLen; i++) {
				cache.Add(components[i]);
			}				
		}
	}	
}
