/*
 * Extension methods over Unity's uGUI that run common element, graphic, canvas, rect transform,
 * text and control operations behind null checks, so a missing or destroyed target mostly does
 * nothing or returns a default. The coordinate helpers switch on a canvas's render mode to convert
 * between world, canvas and screen space. The rect helpers build screen rectangles from world
 * corners, and the bottom flag either keeps a bottom-left origin or flips y against
 * Brineria.ScreenWatch.height. Many methods write into the shared static fourCornersArray and
 * layoutPropertyBuffer, so calls from several threads would overwrite each other. Pooled lists and
 * sets are borrowed and returned within the same call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityObject = UnityEngine.Object;

namespace BRARIMEX.Utility
{
	public static partial class uGUITools
	{
		/// <summary>
		/// Scratch buffer filled by GetWorldCorners or GetLocalCorners in the order bottom-left,
		/// top-left, top-right, bottom-right. Every corner-based method here overwrites it, so its
		/// contents are only valid until the next such call.
		/// </summary>
		private static readonly Vector3[] fourCornersArray = new Vector3[4];


		/// <summary>
		/// Switches the whole GameObject on or off, not just this component.
		/// </summary>
		public static void Activate(this UnityEngine.EventSystems.UIBehaviour element, bool value)
		{
			if (element != null)
				element.gameObject.SetActive(value);
		}


		/// <summary>
		/// Uses activeInHierarchy, so this is false when any parent is inactive, even if the object
		/// itself is set active.
		/// </summary>
		public static bool GetActive(this UnityEngine.EventSystems.UIBehaviour element) { return element && element.gameObject.activeInHierarchy; }


		/// <summary>
		/// Changes only the component's enabled flag and leaves the GameObject's active state
		/// alone.
		/// </summary>
		public static void SetEnable(this UnityEngine.EventSystems.UIBehaviour element, bool value)
		{
			if (element)
				element.enabled = value;
		}


		/// <summary>
		/// Hides through the CanvasRenderer alpha, which multiplies the drawn colour, so
		/// Graphic.color and its own alpha are kept for when the graphic is shown again.
		/// </summary>
		public static void SetVisible(this Graphic instance, bool value)
		{
			if (instance == null)
				return;

			var canvasRender = instance.canvasRenderer;
			if (canvasRender)
				canvasRender.SetAlpha(value ? 1 : 0);
		}


		public static void SetColor(this Graphic instance, Color value)
		{
			if (instance)
				instance.color = value;
		}


		public static void SetAlpha(this Graphic graphic, float value)
		{
			if (!graphic)
				return;

			var color = graphic.color;

			// Skips the write when the alpha is already within float tolerance, so an unchanged
			// value does not reassign the colour.
			if (Mathf.Approximately(color.a, value))
				return;

			color.a = value;
			graphic.color = color;
		}


		public static void SetVerticesDirty(this Canvas canvas)
		{
			if (canvas == null)
				return;

			// The null check covers a canvas for which the registry returns no list.
			var graphics = GraphicRegistry.GetGraphicsForCanvas(canvas);
			if (graphics == null)
				return;

			for (int i = 0, n = graphics.Count; i < n; i++)
			{
				var graphic = graphics[i];
				graphic.SetVerticesDirty();
			}
		}


		public static void SetLayoutDirty(this Canvas canvas)
		{
			if (canvas == null)
				return;

			var graphics = GraphicRegistry.GetGraphicsForCanvas(canvas);
			if (graphics == null)
				return;

			for (int i = 0, n = graphics.Count; i < n; i++)
			{
				var graphic = graphics[i];
				graphic.SetLayoutDirty();
			}
		}


		public static void SetAllDirty(this Canvas canvas)
		{
			if (canvas == null)
				return;

			var graphics = GraphicRegistry.GetGraphicsForCanvas(canvas);
			if (graphics == null)
				return;

			for (int i = 0, n = graphics.Count; i < n; i++)
			{
				var graphic = graphics[i];
				graphic.SetAllDirty();
			}
		}


		/// <summary>
		/// Forces every active Text on the canvas to regenerate its glyph layout. Inactive graphics
		/// and graphics that are not Text are skipped.
		/// </summary>
		public static void FixTexts(this Canvas canvas)
		{
			if (canvas == null)
				return;

			var graphics = GraphicRegistry.GetGraphicsForCanvas(canvas);
			if (graphics == null)
				return;

			for (int i = 0, n = graphics.Count; i < n; i++)
			{
				var graphic = graphics[i] as Text;
				if (graphic == null || !graphic.IsActive())
					continue;

				// Both cached generators are invalidated before SetAllDirty, so the queued rebuild
				// regenerates the text instead of reusing the cached result.
				graphic.cachedTextGeneratorForLayout.Invalidate();
				graphic.cachedTextGenerator.Invalidate();
				graphic.SetAllDirty();
			}
		}
	}


	// screen logic.
	public static partial class uGUITools
	{
		/// <summary>
		/// A null canvas returns the input unchanged. A missing camera returns the zero vector. In
		/// ScreenSpaceCamera mode the point is projected to the screen through Camera.main and then
		/// unprojected through the canvas camera. The z from WorldToScreenPoint, its depth in front
		/// of the main camera, is reused as the unprojection depth.
		/// </summary>
		public static Vector3 WorldToCanvasPosition(this Canvas canvas, Vector3 position)
		{
			if (canvas == null)
				return position;

			var renderMode = canvas.renderMode;
			switch (renderMode)
			{
				case RenderMode.ScreenSpaceOverlay:
					var mainCamera = Camera.main;
					if (mainCamera == null)
						return default(Vector3);
					position = mainCamera.WorldToScreenPoint(position);
					return position;

				case RenderMode.ScreenSpaceCamera:
					mainCamera = Camera.main;
					var camera = canvas.worldCamera;
					if (camera == null || mainCamera == null)
						return default(Vector3);
					position = mainCamera.WorldToScreenPoint(position);
					position = camera.ScreenToWorldPoint(position);
					return position;

				case RenderMode.WorldSpace:
					return position;

				default:
					// An unknown render mode is logged rather than thrown, and the input comes
					// back unchanged.
					Debug.LogException(new ArgumentOutOfRangeException("renderMode", renderMode, string.Empty));
					return position;
			}
		}


		/// <summary>
		/// Positions on an overlay canvas are already screen pixels. Both camera modes project
		/// through the canvas camera, or through Camera.main when the canvas has none.
		/// </summary>
		public static Vector3 CanvasToScreenPosition(this Canvas canvas, Vector3 position)
		{
			if (canvas == null)
				return position;

			var renderMode = canvas.renderMode;
			switch (renderMode)
			{
				case RenderMode.ScreenSpaceOverlay:
					return position;

				case RenderMode.ScreenSpaceCamera:
				case RenderMode.WorldSpace:
					var mainCamera = Camera.main;
					var camera = canvas.worldCamera ?? mainCamera;
					if (camera == null)
						return default(Vector3);
					position = camera.WorldToScreenPoint(position);
					return position;

				default:
					Debug.LogException(new ArgumentOutOfRangeException("renderMode", renderMode, string.Empty));
					return position;
			}
		}


		/// <summary>
		/// Inverse of CanvasToScreenPosition. Here a missing camera returns the input unchanged,
		/// not the zero vector.
		/// </summary>
		public static Vector3 ScreenToCanvasPosition(this Canvas canvas, Vector3 position)
		{
			if (canvas == null)
				return position;

			var renderMode = canvas.renderMode;
			switch (renderMode)
			{
				case RenderMode.ScreenSpaceOverlay:
					return position;

				case RenderMode.ScreenSpaceCamera:
					var camera = canvas.worldCamera;
					if (camera == null)
						return position;
					position = camera.ScreenToWorldPoint(position);
					// ScreenToWorldPoint treats the screen z as a distance from the camera.
					// Replacing z with the canvas depth afterwards puts the result on the canvas
					// plane.
					position.z = canvas.transform.position.z;
					return position;

				case RenderMode.WorldSpace:
					camera = canvas.worldCamera ?? Camera.main;
					if (camera == null)
						return position;
					position = camera.ScreenToWorldPoint(position);
					return position;

				default:
					Debug.LogException(new ArgumentOutOfRangeException("renderMode", renderMode, string.Empty));
					return position;
			}
		}


		/// <summary>
		/// Returns the pivot's world position, projected to screen pixels for the camera-based
		/// modes. On an overlay canvas, or when no camera is found, it is returned as it is.
		/// </summary>
		public static Vector3 GetScreenPosition(this Canvas canvas, RectTransform rectTransform, bool bottom = true)
		{
			if (rectTransform == null)
				return default(Vector3);

			var position = rectTransform.position;
			// This relies on the enum order ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace, so
			// the test is true for both camera-based modes.
			if (canvas != null && canvas.renderMode > RenderMode.ScreenSpaceOverlay)
			{
				Camera camera = null;
				var renderMode = canvas.renderMode;
				switch (renderMode)
				{
					case RenderMode.ScreenSpaceCamera:
						camera = canvas.worldCamera;
						break;

					case RenderMode.WorldSpace:
						camera = canvas.worldCamera ?? Camera.main;
						break;
				}
				if (camera != null)
					position = camera.WorldToScreenPoint(position);
			}
			if (!bottom)
				position.y = Brineria.ScreenWatch.height - position.y;
			return position;
		}


		/// <summary>
		/// Shared buffer with room for two entries. GetMinSize uses slot 0 and GetPreferredSize
		/// uses slots 0 and 1, and each call overwrites them.
		/// </summary>
		private static readonly BRARIMEX.Collections.DynamicArray<LayoutPropery> layoutPropertyBuffer = new BRARIMEX.Collections.DynamicArray<LayoutPropery>(2);
		/// <summary>
		/// Projects the four world corners to the screen when a camera applies, then takes their
		/// axis-aligned bounding box, so a rotated element yields the box around it.
		/// </summary>
		public static Rect GetScreenRect(this Canvas canvas, RectTransform rectTransform, bool bottom = true)
		{
			if (rectTransform == null)
				return default(Rect);

			rectTransform.GetWorldCorners(fourCornersArray);
			if (canvas != null && canvas.renderMode > RenderMode.ScreenSpaceOverlay)
			{
				Camera camera = null;
				var renderMode = canvas.renderMode;
				switch (renderMode)
				{
					case RenderMode.ScreenSpaceCamera:
						camera = canvas.worldCamera;
						break;

					case RenderMode.WorldSpace:
						camera = canvas.worldCamera ?? Camera.main;
						break;
				}
				if (camera != null)
				{
					for (int i = 0; i < 4; i++)
						fourCornersArray[i] = camera.WorldToScreenPoint(fourCornersArray[i]);
				}
			}

			// Both min and max are seeded from corner 0, then widened over the x and y channels of
			// all four corners; z is dropped.
			var min = (Vector2)fourCornersArray[0];
			var max = (Vector2)fourCornersArray[0];
			for (int i = 0; i < 4; i++)
			{
				for (int i2 = 0; i2 < 2; i2++)
				{
					var channel = fourCornersArray[i][i2];
					min[i2] = Mathf.Min(min[i2], channel);
					max[i2] = Mathf.Max(max[i2], channel);
				}
			}

			if (bottom)
				return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
			else
				return new Rect(min.x, Brineria.ScreenWatch.height - max.y, max.x - min.x, max.y - min.y);
		}


		/// <summary>
		/// The camera and render mode are given explicitly. A null camera or an overlay mode leaves
		/// the corners in world space, with no fallback to Camera.main.
		/// </summary>
		public static Rect GetScreenRect(this RectTransform rectTransform, Camera camera, RenderMode renderMode, bool bottom = true)
		{
			if (rectTransform == null)
				return default(Rect);

			rectTransform.GetWorldCorners(fourCornersArray);
			if (camera != null && renderMode > RenderMode.ScreenSpaceOverlay)
			{
				switch (renderMode)
				{
					case RenderMode.ScreenSpaceCamera:
						// For ScreenSpaceCamera the corners are first expressed in the camera
						// transform's local space, and those values are then passed to
						// WorldToScreenPoint. WorldSpace goes straight to WorldToScreenPoint.
						var transform = camera.transform;
						for (int i = 0; i < 4; i++)
							fourCornersArray[i] = transform.InverseTransformPoint(fourCornersArray[i]);
						break;
				}
				for (int i = 0; i < 4; i++)
					fourCornersArray[i] = camera.WorldToScreenPoint(fourCornersArray[i]);
			}

			var min = (Vector2)fourCornersArray[0];
			var max = (Vector2)fourCornersArray[0];
			for (int i = 0; i < 4; i++)
			{
				for (int i2 = 0; i2 < 2; i2++)
				{
					var channel = fourCornersArray[i][i2];
					min[i2] = Mathf.Min(min[i2], channel);
					max[i2] = Mathf.Max(max[i2], channel);
				}
			}

			if (bottom)
				return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
			else
				return new Rect(min.x, Brineria.ScreenWatch.height - max.y, max.x - min.x, max.y - min.y);
		}
	}


	// CanvasGroup.
	public static partial class uGUITools
	{
		/// <summary>
		/// Also toggles blocksRaycasts, so a hidden group stops catching pointer input. The
		/// interactable flag is not touched.
		/// </summary>
		public static void SetVisible(this CanvasGroup instance, bool value)
		{
			if (!instance)
				return;

			instance.alpha = value ? 1 : 0;
			instance.blocksRaycasts = value;
		}


		/// <summary>
		/// GetComponentsInParent lists groups from this object upward, inactive ones included. The
		/// alphas are multiplied from index offset upward, and the walk stops after the first group
		/// that ignores its parents. For example, with self 0.5, parent 0.8 and grandparent 0.5,
		/// offset 0 gives 0.2 and offset 1 gives 0.4. An offset at or past the list count yields 1.
		/// </summary>
		public static float CalculateHierarchyAlpha(this CanvasGroup instance, int offset = 0)
		{
			var alpha = 1.0f;
			if (instance == null)
				return alpha;

			var list = Collections.ListPool<Component>.Lazy.Get();

			instance.GetComponentsInParent(typeof(CanvasGroup), true, list);
			// The offset parameter itself serves as the loop cursor.
			for (int i = list.Count; offset < i; offset++)
			{
				instance = list[offset] as CanvasGroup;
				alpha *= instance.alpha;
				if (instance.ignoreParentGroups)
					break;
			}

			Collections.ListPool<Component>.Lazy.Return(list);

			return alpha;
		}


		/// <summary>
		/// Same walk as CalculateHierarchyAlpha, but the product goes into value. A null instance
		/// returns false and leaves value untouched.
		/// </summary>
		public static bool TryCalculateHierarchyAlpha(this CanvasGroup instance, ref float value, int offset = 0)
		{
			if (instance == null)
				return false;

			value = 1.0f;

			var list = Collections.ListPool<Component>.Lazy.Get();

			instance.GetComponentsInParent(typeof(CanvasGroup), true, list);
			for (int i = list.Count; offset < i; offset++)
			{
				instance = list[offset] as CanvasGroup;
				value *= instance.alpha;
				if (instance.ignoreParentGroups)
					break;
			}

			Collections.ListPool<Component>.Lazy.Return(list);

			return true;
		}


		/// <summary>
		/// Splits the inherited alpha. Parent is the product of the ancestors only, and self is the
		/// group's own alpha times parent unless the group ignores its parents. For example, with
		/// own 0.5 and ancestors 0.8 and 0.5, parent is 0.4 and self is 0.2. A null instance gives
		/// 1 for both and returns false.
		/// </summary>
		public static bool CalculateHierarchyAlpha(this CanvasGroup instance, out float self, out float parent)
		{
			self = parent = 1.0f;
			if (instance == null)
				return false;

			var list = Collections.ListPool<Component>.Lazy.Get();

			instance.GetComponentsInParent(typeof(CanvasGroup), true, list);
			// The ignoreParentGroups test comes after the multiply, so the alpha of the group that
			// stops the walk is still included.
			for (int i = list.Count, i2 = 1; i2 < i; i2++)
			{
				instance = list[i2] as CanvasGroup;
				parent *= instance.alpha;
				// Once the product reaches zero no further group can change it, so the walk ends
				// early.
				if (parent <= 0)
					break;
				if (instance.ignoreParentGroups)
					break;
			}
			instance = list[0] as CanvasGroup;
			self = instance.alpha;
			if (!instance.ignoreParentGroups)
				self *= parent;

			Collections.ListPool<Component>.Lazy.Return(list);

			return true;
		}


		public static void SetSelfDriven(this CanvasGroup instance, bool selfDriven, bool saveTransparency)
		{
			if (instance == null)
				return;
			// Nothing is done when the group is already in the requested state, so repeated calls
			// do not keep rescaling the alpha.
			if (instance.ignoreParentGroups == selfDriven)
				return;

			// Turning self-driven on bakes in the whole chain including itself (offset 0); turning
			// it off divides out the parents' share, found by starting from its parent (offset 1).
			if (saveTransparency)
			{
				// Both sums are taken before the flag changes. With ignoreParentGroups already
				// true, the offset-0 walk would stop at the group itself and lose the parents. For
				// example, turning self-driven on with own 0.5 under parents giving 0.4 stores
				// 0.2. Turning it off with alpha 0.3 under parents giving 0.6 stores 0.5. A parent
				// product of zero keeps the current alpha.
				var parentAlpha = CalculateHierarchyAlpha(instance, 1);
				instance.alpha = selfDriven ? CalculateHierarchyAlpha(instance, 0) : (parentAlpha > 0 ? Mathf.Clamp01(instance.alpha / parentAlpha) : instance.alpha);
			}

			instance.ignoreParentGroups = selfDriven;
		}
	}


	public static partial class uGUITools
	{
		/// <summary>
		/// Screen-pixel offset from where the press began to the current pointer position.
		/// </summary>
		public static Vector2 GetTotalDelta(this UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (eventData == null)
				return Vector2.zero;

			return eventData.position - eventData.pressPosition;
		}


		/// <summary>
		/// The button must be Left and the pointer id must be the mouse-left id or 0.
		/// </summary>
		public static bool IsLeftMouse(this UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (eventData == null)
				return false;

			if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left)
				return false;
			if (eventData.pointerId == UnityEngine.EventSystems.PointerEventData.kMouseLeftId)
				return true;
			// uGUI gives touches non-negative ids, so the first touch also counts as a left click
			// here.
			if (eventData.pointerId == 0)
				return true;

			return false;
		}


		public static bool IsRightMouse(this UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (eventData == null)
				return false;

			if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Right)
				return false;
			// Only the mouse's right-button id qualifies; no touch ever counts as a right click.
			if (eventData.pointerId == UnityEngine.EventSystems.PointerEventData.kMouseRightId)
				return true;

			return false;
		}


		public static bool IsMiddleMouse(this UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (eventData == null)
				return false;

			if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Middle)
				return false;
			if (eventData.pointerId == UnityEngine.EventSystems.PointerEventData.kMouseMiddleId)
				return true;

			return false;
		}


		/// <summary>
		/// uGUI uses negative ids for the mouse and finger indices from 0 for touches.
		/// </summary>
		public static bool IsTouch(this UnityEngine.EventSystems.PointerEventData eventData)
		{
			return eventData != null && eventData.pointerId >= 0;
		}
	}


	// layout & size logic.
	public static partial class uGUITools
	{
		/// <summary>
		/// RectTransforms go to the overload that writes anchoredPosition3D, which is relative to
		/// the anchors; plain Transforms get localPosition.
		/// </summary>
		public static void SetLocalPosition(this Transform transform, Vector3 value)
		{
			if (transform == null)
				return;

			var rectTransform = transform as RectTransform;
			if (rectTransform != null)
				SetLocalPosition(rectTransform, value);
			else
				transform.localPosition = value;
		}


		public static void SetLocalPosition(this RectTransform rectTransform, Vector3 value)
		{
			if (rectTransform)
				rectTransform.anchoredPosition3D = value;
		}


		/// <summary>
		/// Writes anchoredPosition, so the current anchored z is kept.
		/// </summary>
		public static void SetLocalPosition(this RectTransform rectTransform, Vector2 value)
		{
			if (rectTransform)
				rectTransform.anchoredPosition = value;
		}


		public static Vector3 GetPosition(this RectTransform rectTransform)
		{
			return rectTransform ? rectTransform.position : default(Vector3);
		}


		/// <summary>
		/// Keeps the current world z and replaces only x and y.
		/// </summary>
		public static void SetPosition(this RectTransform rectTransform, Vector2 value)
		{
			if (rectTransform)
				rectTransform.position = new Vector3(value.x, value.y, rectTransform.position.z);
		}


		public static void SetPosition(this RectTransform rectTransform, Vector3 value)
		{
			if (rectTransform)
				rectTransform.position = value;
		}


		/// <summary>
		/// Resolves the canvas from the hierarchy. With no canvas, the raw world position is
		/// returned.
		/// </summary>
		public static Vector3 GetScreenPosition(this RectTransform rectTransform, bool bottom = true)
		{
			if (!rectTransform)
				return default(Vector3);

			var canvas = GetRootCanvas(rectTransform);
			if (canvas == null)
				return rectTransform.position;

			return GetScreenPosition(canvas, rectTransform, bottom);
		}


		/// <summary>
		/// The Vector3 result of ScreenToCanvasPosition loses its z when stored back into value, so
		/// SetPosition keeps the element's current world z.
		/// </summary>
		public static void SetScreenPosition(this RectTransform rectTransform, Vector2 value)
		{
			if (!rectTransform)
				return;

			var canvas = GetRootCanvas(rectTransform);
			if (canvas != null)
				value = ScreenToCanvasPosition(canvas, value);

			SetPosition(rectTransform, value);
		}


		/// <summary>
		/// The screen z passes through as a depth in the camera modes, and in ScreenSpaceCamera
		/// mode the canvas depth replaces it.
		/// </summary>
		public static void SetScreenPosition(this RectTransform rectTransform, Vector3 value)
		{
			if (!rectTransform)
				return;

			var canvas = GetRootCanvas(rectTransform);
			if (canvas != null)
				value = ScreenToCanvasPosition(canvas, value);

			SetPosition(rectTransform, value);
		}



		/// <summary>
		/// World-space size: the width is the length of the bottom edge (corner 0 to 3) and the
		/// height that of the left edge (corner 0 to 1), so scale is included and rotation does not
		/// shorten either value.
		/// </summary>
		public static Vector2 GetSize(this RectTransform rectTransform)
		{
			if (!rectTransform)
				return default(Vector2);

			rectTransform.GetWorldCorners(fourCornersArray);
			return new Vector2(Vector3.Distance(fourCornersArray[0], fourCornersArray[3]), Vector3.Distance(fourCornersArray[0], fourCornersArray[1]));
		}


		/// <summary>
		/// Divides by lossyScale to turn a world size into local units; for example, 200 wide at a
		/// scale of 2 becomes 100. The result does nothing without a RectTransform parent, because
		/// SetSizeWithCurrentAnchors returns early.
		/// </summary>
		public static void SetSize(this RectTransform rectTransform, Vector2 value)
		{
			if (!rectTransform)
				return;

			var scale = (Vector2)rectTransform.lossyScale;
			scale.x = 1 / scale.x;
			scale.y = 1 / scale.y;
			value.Scale(scale);

			SetSizeWithCurrentAnchors(rectTransform, value);
		}



		/// <summary>
		/// Same edge lengths as GetSize, but taken from the local corners, so scale is not applied.
		/// </summary>
		public static Vector2 GetLocalSize(this RectTransform rectTransform)
		{
			if (!rectTransform)
				return default(Vector2);

			rectTransform.GetLocalCorners(fourCornersArray);
			return new Vector2(Vector3.Distance(fourCornersArray[0], fourCornersArray[3]), Vector3.Distance(fourCornersArray[0], fourCornersArray[1]));
		}


		public static void SetLocalSize(this RectTransform rectTransform, Vector2 value)
		{
			if (!rectTransform)
				return;

			SetSizeWithCurrentAnchors(rectTransform, value);
		}


		/// <summary>
		/// Uses corner 0 (bottom-left) and corner 2 (top-right) directly rather than a min/max over
		/// all four corners, and ignores z.
		/// </summary>
		public static Rect GetRect(this RectTransform rectTransform, bool bottom = true)
		{
			if (!rectTransform)
				return default(Rect);

			rectTransform.GetWorldCorners(fourCornersArray);
			var min = fourCornersArray[0];
			var max = fourCornersArray[2];
			if (bottom)
				return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
			else
				return new Rect(min.x, Brineria.ScreenWatch.height - max.y, max.x - min.x, max.y - min.y);
		}


		public static Rect GetScreenRect(this RectTransform rectTransform, bool bottom = true)
		{
			if (!rectTransform)
				return default(Rect);

			var canvas = GetRootCanvas(rectTransform);
			if (canvas == null)
				return GetRect(rectTransform);

			return GetScreenRect(canvas, rectTransform, bottom);
		}


		/// <summary>
		/// Appends the four world corners without clearing the buffer; a null element adds nothing.
		/// </summary>
		public static void GetCornerPoints(this RectTransform rectTransform, IList<Vector3> buffer)
		{
			if (!rectTransform)
				return;

			rectTransform.GetWorldCorners(fourCornersArray);
			for (int i = 0; i < 4; i++)
				buffer.Add(fourCornersArray[i]);
		}


		public static void GetCornerPoints(this RectTransform rectTransform, BRARIMEX.Collections.DynamicArray<Vector3> buffer)
		{
			if (!rectTransform)
				return;

			rectTransform.GetWorldCorners(fourCornersArray);
			buffer.AddRange(fourCornersArray, 4);
		}


		public static Rect GetTotalRect(this RectTransform rectTransform, bool bottom = true)
		{
			if (!rectTransform)
				return default(Rect);

			// The pooled array collects RectTransforms through GetComponentsInChildrenOfType. If
			// the element itself is among them, union-ing its own rect again changes nothing.
			var array = BRARIMEX.Collections.DynamicArray<RectTransform>.Lazy.Get();
			rectTransform.GetComponentsInChildrenOfType(false, array);
			var rect = GetRect(rectTransform, bottom);
			for (int i = 0; i < array.size; i++)
				rect = rect.Union(GetRect(array.array[i], bottom));
			// The array goes back to the pool before the result is returned.
			BRARIMEX.Collections.DynamicArray<RectTransform>.Lazy.Return(ref array);

			return rect;
		}


		public static Rect GetTotalRect(this IList<RectTransform> collection, bool bottom = true)
		{
			if (collection == null || collection.Count < 1)
				return default(Rect);

			// The first rect seeds the union, so a single-element collection returns that
			// element's rect.
			var rect = GetRect(collection[0], bottom);
			for (int i = 1, n = collection.Count; i < n; i++)
				rect = rect.Union(GetRect(collection[i], bottom));

			return rect;
		}


		public static Rect GetTotalScreenRect(this IList<RectTransform> collection, bool bottom = true)
		{
			if (collection == null || collection.Count < 1)
				return default(Rect);

			var rect = GetScreenRect(collection[0], bottom);
			for (int i = 1, n = collection.Count; i < n; i++)
				rect = rect.Union(GetScreenRect(collection[i], bottom));

			return rect;
		}


		/// <summary>
		/// The bounds start at the pivot's world position with zero size, so a pivot lying outside
		/// the rect is included too.
		/// </summary>
		public static Bounds GetBounds(this RectTransform rectTransform)
		{
			if (!rectTransform)
				return default(Bounds);

			rectTransform.GetWorldCorners(fourCornersArray);
			var bounds = new Bounds(rectTransform.position, Vector3.zero);
			for (int i = 0; i < 4; i++)
				bounds.Encapsulate(fourCornersArray[i]);
			return bounds;
		}


		public static Rect GetRectInParentSpace(this RectTransform rectTransform)
		{
			if (rectTransform == null)
				return default(Rect);

			// Rect transform is scaled around pivot, but with origin being center. Gotta compensate.
			var rect = rectTransform.rect;
			// Rect transform is nested inside an anchored area. Gotta compensate.
			var pivot = rectTransform.pivot;
			// The rect's position is shifted by offsetMin plus pivot times size, and then by
			// anchorMin times the parent size, which measures it from the parent rect's
			// bottom-left corner. For example, a size of 100 with pivot 0.5 gives rect.x -50. With
			// offsetMin 10, the origin becomes 60, so x ends at 10, plus anchorMin times the
			// parent width.
			var origin = rectTransform.offsetMin + Vector2.Scale(pivot, rect.size);
			var parent = rectTransform.transform.parent as RectTransform;
			if (parent)
				origin += Vector2.Scale(rectTransform.anchorMin, parent.rect.size);
			rect.x += origin.x;
			rect.y += origin.y;

			return rect;
		}


		public static void SetSizeWithCurrentAnchors(this RectTransform rectTransform, Vector2 size)
		{
			if (rectTransform == null)
				return;

			var parent = rectTransform.parent as RectTransform;
			if (parent == null)
				return;

			// sizeDelta is the amount beyond the span between the anchors. For example, with a
			// parent 400 wide and anchors at 0 and 0.5, the span is 200, so a requested width of
			// 250 gives sizeDelta.x 50. Without a RectTransform parent nothing is done.
			rectTransform.sizeDelta = size - Vector2.Scale(parent.rect.size, rectTransform.anchorMax - rectTransform.anchorMin);
		}


		public static void SetInsetAndSizeFromParentEdge(this RectTransform rectTransform, RectTransform.Edge edge, float inset)
		{
			// Keeps the current size along the edge's axis and changes only the inset. The
			// three-argument call resolves to Unity's own instance method.
			var size = rectTransform.rect.size;
			switch (edge)
			{
				case RectTransform.Edge.Left:
				case RectTransform.Edge.Right:
					rectTransform.SetInsetAndSizeFromParentEdge(edge, inset, size.x);
					break;

				case RectTransform.Edge.Top:
				case RectTransform.Edge.Bottom:
					rectTransform.SetInsetAndSizeFromParentEdge(edge, inset, size.y);
					break;

				default:
					throw new ArgumentOutOfRangeException("edge");
			}
		}


		public static Canvas GetRootCanvas(this RectTransform rectTransform)
		{
			if (rectTransform == null)
				return null;

			// Collects every Canvas from this object upward, inactive ones included, and returns
			// the one Peek yields, or null when there is none.
			var list = Collections.DynamicArray<object>.Lazy.Get();
			rectTransform.GetComponentsInParent(typeof(Canvas), true, list);
			var canvas = list.Peek(null) as Canvas;
			Collections.DynamicArray<object>.Lazy.Return(ref list);

			return canvas;
		}


		// Get the minimum size for the given axis and this layout element.
		// The lowest layoutPriority is overriden by higher priorities, if they exist.
		public static float GetMinSize(this RectTransform rect, int axis, float defaultValue = 0.0f)
		{
			if (rect == null)
				return defaultValue;

			// The shared buffer is cut to one slot holding a min-size selector. A result that is
			// not positive falls back to defaultValue.
			layoutPropertyBuffer.size = 1;
			layoutPropertyBuffer.array[0] = new LayoutPropery(MinSizeSelector(axis));
			GetLayoutProperty(rect, layoutPropertyBuffer, axis);
			return layoutPropertyBuffer.array[0].GetValueOrDefault(defaultValue);
		}


		// Get the preffered size for the given axis and this layout element.
		// The lowest layoutPriority is overriden by higher priorities, if they exist.
		public static float GetPreferredSize(this RectTransform rect, int axis, float defaultValue = 0.0f)
		{
			layoutPropertyBuffer.size = 2;
			layoutPropertyBuffer.array[0] = new LayoutPropery(MinSizeSelector(axis));
			layoutPropertyBuffer.array[1] = new LayoutPropery(PreferredSizeSelector(axis));
			GetLayoutProperty(rect, layoutPropertyBuffer, axis);
			var minSize = layoutPropertyBuffer.array[0].value;
			var preferred = layoutPropertyBuffer.array[1].value;
			// When both sizes are positive, the larger wins; otherwise whichever is positive is
			// used, then defaultValue. For example, min 80 with preferred 60 gives 80, and min 0
			// with preferred 60 gives 60.
			if (minSize > 0.0f && preferred > 0.0f)
				return Mathf.Max(minSize, preferred);
			return minSize > 0.0f ? minSize : (preferred > 0.0f ? preferred : defaultValue);
		}


		private static Func<ILayoutElement, float> MinSizeSelector(int axis)
		{
			// Axis 0 is horizontal and 1 is vertical; any other value throws.
			if (axis == 0)
				return selectMinWidth;
			if (axis == 1)
				return selectMinHeight;
			throw new ArgumentOutOfRangeException("axis");
		}


		private static Func<ILayoutElement, float> PreferredSizeSelector(int axis)
		{
			if (axis == 0)
				return selectPreferredWidth;
			if (axis == 1)
				return selectPreferredHeight;
			throw new ArgumentOutOfRangeException("axis");
		}


		/// <summary>
		/// Uses Unity's bool conversion, so destroyed components are removed as well as nulls.
		/// </summary>
		private static readonly Predicate<Component> isNull = x => !x;
		private static readonly Func<ILayoutElement, float> selectMinWidth = x => x.minWidth;
		private static readonly Func<ILayoutElement, float> selectMinHeight = x => x.minHeight;
		private static readonly Func<ILayoutElement, float> selectPreferredWidth = x => x.preferredWidth;
		private static readonly Func<ILayoutElement, float> selectPreferredHeight = x => x.preferredHeight;


		/// <summary>
		/// Collects the layout elements and drops disabled Behaviours; components that are not
		/// Behaviours stay. They are sorted by priority, and each requested slot then takes the
		/// first element, scanning from the highest priority down, that yields a positive value.
		/// List.Sort is not stable, so the order among equal priorities is not guaranteed.
		/// </summary>
		private static void GetLayoutProperty(RectTransform rect, BRARIMEX.Collections.DynamicArray<LayoutPropery> values, int axis)
		{
			var pool = Collections.HashSetPool<object>.Lazy.Get();
			var list = Collections.ListPool<Component>.Lazy.Get();
			rect.GetComponents(typeof(ILayoutElement), list);
			for (int i = 0, n = list.Count; i < n; i++)
			{
				var controller = list[i] as Behaviour;
				if (controller == null)
					continue;

				// An enabled element is kept; a disabled one is nulled so RemoveAll drops it.
				if (controller.enabled)
					continue;
				list[i] = null;
			}
			list.RemoveAll(isNull);
			list.Sort(byLayoutPriority);


			for (int i = values.size - 1; i >= 0; i--)
			{
				// Find the first element that can provide a size for this axis.
				for (int i2 = list.Count - 1; i2 >= 0; i2--)
				{
					var element = list[i2] as ILayoutElement;
					// The set makes each element compute its layout input once per call, even when
					// several slots scan it.
					if (pool.Add(element))
					{
						switch (axis)
						{
							case 0:
								element.CalculateLayoutInputHorizontal();
								break;
							case 1:
								element.CalculateLayoutInputVertical();
								break;
						}
					}

					// Update stores the value even when it is not positive. So if no element
					// qualifies, the slot holds the value of the last element scanned, the one
					// with the lowest priority.
					if (values.array[i].Update(element))
						break;
				}
			}

			Collections.ListPool<Component>.Lazy.Return(ref list);
			Collections.HashSetPool<object>.Lazy.Return(ref pool);
		}


		/// <summary>
		/// One requested layout value: the selector that reads it, the last value read and the
		/// element it came from.
		/// </summary>
		private struct LayoutPropery
		{
			public float value;
			public ILayoutElement source;
            public readonly Func<ILayoutElement, float> fn;


			public LayoutPropery(Func<ILayoutElement, float> fn)
			{
				value = 0.0f;
				this.fn = fn;
				source = null;
			}


			public float GetValueOrDefault(float defaultValue) { return value > 0.0f ? value : defaultValue; }


			public bool Update(ILayoutElement element)
			{
				if (element == null)
					return false;

				source = element;
				value = fn(element);
				// Only a positive value counts as provided, so both 0 and the -1 that uGUI uses
				// for unset are skipped.
				return value > 0.0f;
			}
		}
		/// <summary>
		/// Ascending order puts the highest priority last, where the backward scan in
		/// GetLayoutProperty starts.
		/// </summary>
		private static readonly Comparison<Component> byLayoutPriority = (x, y) => (x as ILayoutElement).layoutPriority.CompareTo((y as ILayoutElement).layoutPriority);
	}


	// text logic.
	public static partial class uGUITools
	{
		public static string GetText(this Text textField) { return textField ? textField.text : null; }


		public static void SetText(this Text textField, string value)
		{
			if (textField != null)
				textField.text = value;
		}


		/// <summary>
		/// Takes the larger of the layout min width and the text's preferred width, and returns it
		/// minus the current sizeDelta.x. The generator measures in pixels, so the preferred width
		/// is divided by pixelsPerUnit. For example, min 50, preferred 120 at one pixel per unit
		/// and sizeDelta.x 30 give 90.
		/// </summary>
		public static float GetContentWidth(this Text textField, string text)
		{
			if (textField == null)
				return 0;

			var source = textField.rectTransform.sizeDelta;
			var width = LayoutUtility.GetMinWidth(textField.rectTransform);

			if (!string.IsNullOrEmpty(text))
			{
				var settings = textField.GetGenerationSettings(Vector2.zero);
				var preferred = textField.cachedTextGeneratorForLayout.GetPreferredWidth(text, settings);
				preferred /= textField.pixelsPerUnit;
				width = Mathf.Max(width, preferred);
			}

			return width - source.x;
		}


		public static void FitSizeToText(this Text textField)
		{
			if (textField == null)
				return;

			var rectTransform = textField.rectTransform;
			var sizeDelta = rectTransform.sizeDelta;
			var parent = rectTransform.parent as RectTransform;
			// The width is the largest of the text's preferred width and its min width, each less
			// the current sizeDelta.x, and the parent's min width. It is applied to the parent
			// when there is one, otherwise to the text's own rect.
			var width = Mathf.Max(textField.preferredWidth - sizeDelta.x, LayoutUtility.GetMinWidth(rectTransform) - sizeDelta.x, LayoutUtility.GetMinWidth(parent));

			var rect = parent ?? rectTransform;
			rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
		}
	}


	public static partial class uGUITools
	{
		// Slider.
		public static void SetValue(this Slider instance, float value)
		{
			if (instance)
				instance.value = value;
		}


		public static void SetNormalized(this Slider instance, float value)
		{
			if (instance)
				instance.normalizedValue = value;
		}


		public static void TrySubscribe(this Slider instance, UnityAction<float> onValueChanged)
		{
			if (instance)
				instance.onValueChanged.AddListener(onValueChanged);
		}


		public static void TryUnsubscribe(this Slider instance, UnityAction<float> onValueChanged)
		{
			if (instance)
				instance.onValueChanged.RemoveListener(onValueChanged);
		}


		// Image.
		public static void SetSprite(this Image instnace, Sprite sprite)
		{
			if (instnace)
				instnace.sprite = sprite;
		}


		public static void SetOverrideSprite(this Image instance, Sprite sprite)
		{
			if (instance)
				instance.overrideSprite = sprite;
		}


		// Toggle.
		public static void TurnOff(this ToggleGroup instance)
		{
			if (instance != null)
				instance.SetAllTogglesOff();
		}


		public static void SetOn(this Toggle instance, bool activate)
		{
			if (instance != null)
				instance.isOn = activate;
		}


		public static void Switch(this Toggle instance)
		{
			// Assigning isOn raises onValueChanged, so listeners see the flip.
			if (instance != null)
				instance.isOn = !instance.isOn;
		}


		public static void TrySubscribe(this Toggle instance, UnityAction<bool> action)
		{
			if (instance != null)
				instance.onValueChanged.AddListener(action);
		}


		public static void TryUnsubscribe(this Toggle instance, UnityAction<bool> action)
		{
			if (instance != null)
				instance.onValueChanged.RemoveListener(action);
		}


		// Layout element.
		public static void SetPreferredSize(this LayoutElement instance, Vector2 size)
		{
			if (instance == null)
				return;

			// Each axis is written only when it differs beyond float tolerance, so an unchanged
			// size leaves the element untouched.
			if (!Mathf.Approximately(instance.preferredWidth, size.x))
				instance.preferredWidth = size.x;
			if (!Mathf.Approximately(instance.preferredHeight, size.y))
				instance.preferredHeight = size.y;
		}


		public static Vector2 GetPreferredSize(this ILayoutElement instance) { return instance != null ? new Vector2(instance.preferredWidth, instance.preferredHeight) : Vector2.zero; }


		public static float GetLayoutProperty(this RectTransform rect, Func<ILayoutElement, float> property, float defaultValue = 0.0f, Predicate<ILayoutElement> match = null)
		{
			ILayoutElement source;
			// Convenience overload that discards the source element.
			return rect.GetLayoutProperty(property, defaultValue, match, out source);
		}


		/// <summary>
		/// The highest priority wins, and within one priority the largest value wins. Negative
		/// values and LayoutElements with ignoreLayout are skipped, and unlike the private
		/// overload, disabled components are not filtered out. For example, entries of priority 0
		/// with 100, priority 1 with 40 and priority 1 with 60 return 60. When nothing qualifies
		/// the result is defaultValue, but a null rect returns 0.
		/// </summary>
		public static float GetLayoutProperty(this RectTransform rect, Func<ILayoutElement, float> property, float defaultValue, Predicate<ILayoutElement> match, out ILayoutElement source)
		{
			source = null;
			if (rect == null)
				return 0;

			float largest = defaultValue;
			int layoutPriority = int.MinValue;
			var list = Collections.ListPool<Component>.Lazy.Get();
			rect.GetComponents(typeof(ILayoutElement), list);
			for (int i = 0; i < list.Count; i++)
			{
				var element = list[i] as ILayoutElement;
				if (element == null)
					continue;
				if (match != null && !match(element))
					continue;

				var mono = element as LayoutElement;
				if (mono != null && mono.ignoreLayout)
					continue;

				var prio = element.layoutPriority;
				if (prio < layoutPriority)
					continue;

				float value = property(element);
				if (value < 0)
					continue;

				// A new higher priority replaces the result even when its value is below
				// defaultValue or the current largest.
				if (prio > layoutPriority)
				{
					largest = value;
					layoutPriority = prio;
					source = element;
				}
				else if (value > largest)
				{
					largest = value;
					source = element;
				}
			}

			Collections.ListPool<Component>.Lazy.Return(list);

			return largest;
		}
		
		/// <summary>
		/// Input is calculated before it is applied, horizontal before vertical, so the vertical
		/// pass can use the widths the horizontal pass set. Controllers that are not layout
		/// elements only apply.
		/// </summary>
		public static void TryRebuild(this ILayoutController instance)
		{
			if (instance == null)
				return;

			var element = instance as ILayoutElement;
			if (element != null)
			{
				element.CalculateLayoutInputHorizontal();
				instance.SetLayoutHorizontal();
				element.CalculateLayoutInputVertical();
				instance.SetLayoutVertical();
			}
			else
			{
				instance.SetLayoutHorizontal();
				instance.SetLayoutVertical();
			}
		}
	}
}
