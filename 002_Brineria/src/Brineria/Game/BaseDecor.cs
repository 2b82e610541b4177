/*
 * Gives decor objects physics event support, optional camera-driven alpha fading and UI event
 * bubbling, and keeps two matched sets of box colliders. OnInitialize adds a kinematic,
 * gravity-free Rigidbody, and removes the mesh renderer and filter when the renderer is missing or
 * has near-zero bounds. AnalizeViewBlockers fills vbColliders from the object's BoxColliders.
 * CreateUiColliders then builds a trigger copy of each one on the UI layer, and GetClosestPoint
 * and Highlight work on those copies. Setting Alpha notifies subscribers, and any value below 1
 * turns the highlight off.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game
{
	public abstract class BaseDecor : RemoteComponent, IAlphaContainer
	{
		/// <summary>
		/// Compared with the squared length of a bounds size, so 0.01 means a diagonal of about 0.1
		/// units. For example, a 0.05 cube gives 0.0075, which counts as empty.
		/// </summary>
		private const float MinSize = 0.01f;
		public const float HighlightRange = 20f;
		[ViewField]
		protected bool lockedAlpha;
		/// <summary>
		/// Backing list for OnAlphaChanged, which forwards add and remove here. Alpha's setter
		/// executes it with the new value.
		/// </summary>
		public EventList<Action<float>> onAlphaChanged;
		public event Action<float> OnAlphaChanged
		{
			add
			{
				this.onAlphaChanged += value;
			}
			remove
			{
				this.onAlphaChanged -= value;
			}
		}
		public List<Brineria.Game.Waypoints.Waypoint> currentWaypoints { get; protected set; }
		[SerializeField]
		protected List<BoxCollider> vbColliders = new List<BoxCollider>();
		[SerializeField]
		protected List<BoxCollider> uiColliders = new List<BoxCollider>();
		/// <summary>
		/// Fallback cylinder colour when Highlight is called without a color.
		/// </summary>
		protected static readonly Color DefaultColor = Palette.A(Color.yellow, 0.3f);
		protected override void OnInitialize()
		{
			base.OnInitialize();
			RemoteComponent.RemoteEventUtility remoteEvents = this.RemoteEvents;
			remoteEvents.RequirePhysics();
			// AlphaObject and CameraCollisionDetector are attached only when construction alpha is
			// enabled.
			if (AlphaComponent.ConstructionAlpha)
			{
				AlphaObject.Require(this.gameObject);
				CameraCollisionDetector.Require(this.gameObject);
			}
			// Kinematic with no gravity, so the body can raise physics events without falling or
			// being pushed.
			Rigidbody rigidbody = UnityTools.RequireComponent<Rigidbody>(this.gameObject);
			rigidbody.useGravity = false;
			rigidbody.isKinematic = true;
			uGUIEventListener uGUIEventListener = uGUIEventListener.Get(this.gameObject);
			uGUIEventListenerExtensions.TrySubscribe(uGUIEventListener, -1, new Action<uGUIEventListener>(this.OnUIEvent));
			MeshRenderer component = base.gameObject.GetComponent<MeshRenderer>();
			// If there is no renderer, or its bounds size is below MinSize squared-length, both
			// the renderer and the MeshFilter are removed.
			if (component == null || component.bounds.size.sqrMagnitude < MinSize)
			{
				UnityExtensions.Destroy(component, true);
				UnityExtensions.Destroy(base.gameObject.GetComponent<MeshFilter>(), true);
			}
		}
		protected virtual void OnUIEvent(uGUIEventListener source)
		{
			// Default handling passes the UI event upward; overrides can consume it instead.
			source.RouteEvent(EventRouting.Bubble);
		}
		protected void ClearViewBlockers()
		{
			this.vbColliders.Clear();
		}
		protected void AnalizeViewBlockers()
		{
			// Cleared first, so repeated analysis does not add the same colliders twice.
			this.ClearViewBlockers();
			// GetComponentsInChildren also returns a BoxCollider on this object itself.
			BoxCollider[] componentsInChildren = base.GameObject.GetComponentsInChildren<BoxCollider>();
			int i = 0;
			int count = componentsInChildren.Length;
			while (i < count)
			{
				BoxCollider item = componentsInChildren[i];
				this.vbColliders.Add(item);
				i++;
			}
		}
		protected void ClearUiColliders()
		{
			this.uiColliders.ForEach(delegate(BoxCollider col)
			{
				UnityExtensions.Destroy(col, false);
			});
			this.uiColliders.Clear();
		}
		protected virtual void CreateUiColliders()
		{
			// A disposed decor leaves its existing UI colliders untouched.
			if (base.IsDisposed)
			{
				return;
			}
			// Old copies are removed before the empty check, so an empty vbColliders leaves no UI
			// colliders behind.
			this.ClearUiColliders();
			if (ListExtensions.IsNullOrEmpty(this.vbColliders))
			{
				return;
			}
			Transform transform = this.Transform;
			for (int i = 0; i < this.vbColliders.Count; i++)
			{
				BoxCollider boxCollider = this.vbColliders[i];
				// Destroyed Unity colliders compare equal to null and are skipped.
				if (!(boxCollider == null))
				{
					BoxCollider item = this.CreateUiCollider(boxCollider, transform);
					this.uiColliders.Add(item);
				}
			}
		}
		public Vector3 GetClosestPoint(Vector3 point)
		{
			// Returns Vector3.zero when the list is null or every entry is null.
			Vector3 closest = Vector3.zero;
			if (this.uiColliders == null)
			{
				return closest;
			}
			float minSqrDistance = float.MaxValue;
			for (int i = 0; i < this.uiColliders.Count; i++)
			{
				BoxCollider boxCollider = this.uiColliders[i];
				if (!(boxCollider == null))
				{
					// Uses the world-space axis-aligned bounds, so a rotated box is measured by
					// its enclosing axis-aligned box.
					Vector3 closestOnCollider = boxCollider.bounds.ClosestPoint(point);
					float sqrDistance = Vector3.SqrMagnitude(closestOnCollider - point);
					if (sqrDistance < minSqrDistance)
					{
						minSqrDistance = sqrDistance;
						closest = closestOnCollider;
					}
				}
			}
			return closest;
		}
		protected BoxCollider CreateUiCollider(BoxCollider viewCollider, Transform parent)
		{
			Transform transform = viewCollider.transform;
			// The copy is parented to this decor and placed at the source's world position and
			// rotation. Its center and size are copied in local units, with scale coming only from
			// the parent chain.
			GameObject gameObject = new GameObject(viewCollider.name + "_collider");
			gameObject.layer = (int)Layers.UI;
			Transform colliderTransform = gameObject.transform;
			colliderTransform.parent = parent;
			colliderTransform.position = transform.position;
			colliderTransform.rotation = transform.rotation;
			colliderTransform.localScale = Vector3.one;
			BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
			boxCollider.center = viewCollider.center;
			boxCollider.size = viewCollider.size;
			// A trigger, so it takes part in hit tests without physical contact.
			boxCollider.isTrigger = true;
			return boxCollider;
		}
		public void Highlight(bool value, Color? color = null, bool force = false, float? cylinderScale = null)
		{
			if (value)
			{
				// Blocked while a BlockConstructionHoverHighlight ticket is active, unless force
				// is set.
				bool allowed = force || !GameTickets.BlockConstructionHoverHighlight.HasActive();
				if (!allowed)
				{
					return;
				}
				this.uiColliders.ForEach(delegate(BoxCollider go)
				{
					if (!go)
					{
						return;
					}
					// Enlarges the UI colliders slightly while highlighted. The off branch resets
					// them to scale one.
					go.transform.localScale = new Vector3(1.005f, 1.005f, 1.005f);
				});
				ColorCylinderGfx colorCylinder = HighlightService.GetColorCylinder(this);
				// Without a cylinder, turning the highlight on only scales the colliders.
				if (colorCylinder != null)
				{
					colorCylinder.Color = (color ?? BaseDecor.DefaultColor);
					// A pooled array is borrowed and returned, and particle renderers are left out
					// of the bounds.
					DynamicArray<Renderer> dynamicArray = DynamicArray<Renderer>.Lazy.Get();
					UnityTools.GetComponentsInChildrenOfType(this.GameObject.transform, false, dynamicArray);
					Bounds renderBounds = dynamicArray.GetRenderBounds((Renderer r) => !(r is ParticleSystemRenderer) && !(r is ParticleRenderer));
					DynamicArray<Renderer>.Lazy.Return(dynamicArray);
					// A center within 0.1 units of the origin is treated as unset and replaced by
					// the object's position.
					if (renderBounds.center.sqrMagnitude < 0.01f)
					{
						renderBounds.center = this.GameObject.transform.position;
					}
					// Near-empty bounds become a 9-unit cube raised by half its height. For
					// example, a center of (10,0,5) becomes (10,4.5,5).
					if (renderBounds.size.sqrMagnitude < MinSize)
					{
						renderBounds.size = Vector3.one * 9f;
						renderBounds.center += Vector3.up * 4.5f;
					}
					Vector3 position = renderBounds.BottomCenter();
					Vector3 cylinderSize = renderBounds.size;
					// Scales only the cylinder's height. For example, a height of 12 with a scale
					// of 0.5 gives 6.
					if (cylinderScale.HasValue)
					{
						cylinderSize.y *= cylinderScale.Value;
					}
					LiveValue.UseConstant<Vector3>(colorCylinder.bounds, cylinderSize, false);
					LiveValue.UseConstant<Vector3>(colorCylinder.position, position, false);
					return;
				}
			}
			else
			{
				HighlightService.ColorCylinderOff(this);
				this.uiColliders.ForEach(delegate(BoxCollider go)
				{
					if (!go)
					{
						return;
					}
					go.transform.localScale = Vector3.one;
				});
			}
		}
		public void LockDecorAlpha(bool value)
		{
			// Repeated calls with the same value do nothing, which avoids refocusing or refading.
			if (this.lockedAlpha == value)
			{
				return;
			}
			this.lockedAlpha = value;
			AlphaObject alphaObject = AlphaObject.Require(this.GameObject);
			if (alphaObject != null)
			{
				alphaObject.Focused = value;
			}
			if (value)
			{
				AlphaComponent alphaComponent = AlphaComponent.Get(this.GameObject);
				if (alphaComponent != null)
				{
					// Locking fades the AlphaComponent toward 1, so a locked decor is not left
					// transparent.
					alphaComponent.FadeTo(1f, 0f, null, false);
				}
			}
		}
		private float alpha = 1f;
		public float Alpha
		{
			get
			{
				return this.alpha;
			}
			set
			{
				// Changes within 1e-6 are ignored and raise no event.
				if (this.alpha.Approximately(value, 1E-06f))
				{
					return;
				}
				this.alpha = value;
				if (value < 1f)
				{
					// Partly transparent decor loses its highlight before subscribers are told.
					this.Highlight(false, null, false, null);
				}
				this.onAlphaChanged.Execute(value);
			}
		}
		/// <summary>
		/// Empty per-frame hook for subclasses.
		/// </summary>
		public virtual void OnUpdate()
		{
		}
	}
}
