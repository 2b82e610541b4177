/*
 * Provides a pooled world-space UI object that can show either a cloned 3D prefab, loaded through
 * a resource Reference, or a 2D fly-icon view that tracks its position. It fades by writing the
 * alpha of its renderers' materials. UsePrefab requests an asset, and the Reference callback swaps
 * in the clone and rebuilds the list of renderers that can fade. UseSprite forwards the view's UI
 * events into this object's own listener. FlyToBuilding and FlyToHUD are coroutines that animate
 * the object to a building or to a HUD slot. Returning the object to the pool destroys the 3D
 * clone and disposes the 2D view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BRARIMEX;
using BRARIMEX.Utility;
using System;
using Brineria.UI.uGUI;
using Brineria.Game.UI;
using Brineria.Game.UI.Views;
using Brineria.ResourceSystem;
using Brineria.Motion;

using BRARIMEX.Unity.Engine;
using BRARIMEX.UI;

using CityBuilder.Buildings.Data;
using Brineria.Collections;
using Promises;
using Promise = BRARIMEX.Promise;
using Brineria.Game.UI.uGUI.Windows;
using CityBuilder.Buildings.Wrappers;
using MonobehaviorExtensions;

namespace Brineria.Game.UI
{
	public class UIWorldObject : PoolMonoBehaviour, ITransform, ICanFade
	{
		/// <summary>
		/// Renderers with at least one material that has _Color, filled by UpdateRenderers; while
		/// the list is null, Alpha reads 1 and writing Alpha does nothing.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		protected List<Renderer> renderers;
		[SerializeField]
		[HideInInspector]
		protected uGUIEventListener eventListener;
		[SerializeField]
		[HideInInspector]
		protected uGUIFadeMotion visibilityMotion;

		[NonSerialized]
		[HideInInspector]
		public Collider collider;
		
		/// <summary>
		/// Bound to this transform in Start, then passed to the 2D view as position3D so the flat
		/// icon follows this object.
		/// </summary>
		public readonly TransformPositionLiveValue follow = new TransformPositionLiveValue();
		
		protected Brineria.ResourceSystem.AssetUri assetUri;
		protected Transform icon3D;
		protected IState<FlyIconState> icon2DView;
		protected readonly Reference icon3DRef;
		

		public UIWorldObject()
		{
			// Runs when the referenced asset arrives: it clears the old model, clones the new one
			// into place and refreshes the fade renderers.
			icon3DRef = Brineria.ResourceSystem.Reference.Create(delegate(Reference reference)
			{
				if(gameObject == null) return;
				if(transform == null) return;
				
				var res = reference.AsTransform();
				if(res == null) return;
				
				// The model goes under the first child when there is one, otherwise directly under
				// this transform. The loop runs backwards because each child is detached during
				// the loop, which shifts the indices.
				var parent = transform.childCount > 0 ? transform.GetChild(0) : transform;
				for(int i = parent.childCount - 1; i >= 0; i--) 
				{
					var child = parent.GetChild(i);
					child.parent = null;
					child.gameObject.Destroy();
				}
				
				icon3D = BRARIMEX.Utility.UnityTools.Clone(res);
				icon3D.ChildTo(parent);
				icon3D.localScale = Vector3.one;
				
				// Without this rebuild, Alpha would still point at the destroyed model's
				// materials.
				UIWorldObject.UpdateRenderers(this);

				// Turning the object off and on again re-runs the OnDisable and OnEnable hooks of
				// this object and its components on the new hierarchy.
				gameObject.SetActive(false);
				gameObject.SetActive(true);
			});
		}

		public uGUIEventListener EventListener 	{ 
			get { 
				// Fetched through uGUIEventListener.Get on first access, then cached.
				return eventListener?? (eventListener = uGUIEventListener.Get(this.gameObject));
			}
		}

		public virtual void SetVisible(bool isVisible)
		{
			this.SetActive(isVisible);
		}

		public virtual void SetActive(bool isActive)
		{
			gameObject.SetActive(isActive);
		}
		
		public bool CanFade
		{
			get { return true; }
		}

		/// <summary>
		/// Transparency is 1 - Alpha, so FlyToBuildingMotionDriver setting Transparency to
		/// normalized fades the object from opaque at the start to invisible at the end.
		/// </summary>
		public float Transparency
		{
			get { return 1 - Alpha; }
			set { Alpha = 1 - value; }
		}

		public virtual float Alpha
		{
			get 
			{
				// Returns the mean alpha of the materials it can read: for example, 1 and 0.5 give
				// 0.75; renderers with no material are skipped, and if none remain it returns 1.
				// Reading Renderer.material creates a per-renderer material instance, so fading
				// never touches shared materials.
				if(renderers == null) return 1;
				
				var total = 0f;
				var count = 0f;
				
				for(int i = 0, imax = renderers.Count; i < imax; ++i)
				{
					var current = renderers[i];
					
					var material = current.material;
					if(!material) continue;
					
					total += material.color.a;
					count++;
				}

				if(count <= 0) return 1;
				
				return total/count;
			}
			
			set
			{
				if(renderers == null) return;
				
				for(int i = 0, imax = renderers.Count; i < imax; ++i)
				{
					Renderer current = renderers[i];
					if(current == null) continue;
					
					Material material = current.material;
					if(!material) continue;
					// Skips materials without _Color, the property that material.color reads and
					// writes.
					if(!material.HasProperty("_Color")) continue;
					
					Color color = material.color;
					color.a = value;
					material.color = color;
				}
			}
		}
		
		public uGUIFadeMotion VisibilityMotion
		{
			get
			{
				if(visibilityMotion) return visibilityMotion;
				
				// Adds the fade component when it is missing; the delegate sets it up as a 0.4 s
				// sine ease-in-out visibility fade.
				visibilityMotion = this.RequireComponent<uGUIFadeMotion>(delegate(uGUIFadeMotion motion) 
				{
					motion.FadeObject = uGUIFadeMotion.FadeType.VisibilityObject;
					motion.Playback.Ease.UseSineEase(EasingMode.EaseInOut);
					motion.Playback.Options.Duration(0.4f);
				});
				
				return visibilityMotion;
			}
		}
	
		protected virtual void Start()
		{
			// Falls back to any Collider on the object when none was set earlier, for example by a
			// subclass's Awake.
			if(collider == null) 
				collider = this.GetComponentQuick<Collider>();
			
			follow.Transform = this.transform;
		}
		
		public void UsePrefab(Brineria.ResourceSystem.AssetUri uri)
		{
			this.assetUri = uri;
			
			// Only starts the request; the model is swapped later, in the icon3DRef callback.
			this.icon3DRef.NextAsset(uri, typeof(GameObject));
		}
		
		public void UseSprite(Brineria.ResourceSystem.AssetUri uri, IState<FlyIconState> view)
		{
			this.assetUri = uri;
			this.icon2DView = view;
			
			var gameObject = view.GetGameObject();
			var eventComponent = gameObject.RequireComponent<uGUIEventListener>();
			if(eventComponent != null) 
			{
				// Clearing first means repeated UseSprite calls on the same view do not stack
				// forwarding handlers.
				eventComponent.ClearEvents();
				eventComponent.TrySubscribe(delegate(uGUIEventListener guiEventListener) 
				{
					EventListener.NotifyEvent(guiEventListener.EventType, guiEventListener.EventData);
				});
			}
			
			view.Render(new FlyIconState
			{
				position3D = this.follow,
				uri = uri,
				iconOnly = true,
			});
		}

		protected override void OnPoolReturn()
		{
			base.OnPoolReturn();
			
			// Detaches the object before pooling, then destroys the cloned 3D model and drops the
			// asset and 2D view so the next use starts empty.
			this.transform.parent = null;
			
			var icon3DGameObject = BRARIMEX.Utility.UnityTools.TryGameObject(icon3D);
			if(icon3DGameObject != null)
				icon3DGameObject.Destroy();
			
			icon3DRef.Active = null;
			
			icon2DView.TryDispose();
			icon2DView = null;
		}
	
		/***
		/*** static methods
		 */			
		public static void UpdateRenderers(UIWorldObject worldObject)
		{
			// Reuses the existing list; passing true to GetComponentsInChildren also collects
			// renderers on inactive children.
			if(worldObject.renderers == null) worldObject.renderers = new List<Renderer>();
			else worldObject.renderers.Clear();
			
			worldObject.GetComponentsInChildren<Renderer>(true, worldObject.renderers);
			
			// Runs backwards because RemoveAt shifts later entries. Disabled renderers are kept
			// without being checked. An enabled renderer stays if any of its materials has _Color;
			// for example, [no _Color, _Color] stays and [no _Color] is removed.
			for(int i = worldObject.renderers.Count-1; i >= 0; i--)
			{
				var renderer = worldObject.renderers[i];
				
				if(!renderer.enabled)
				{
					continue;
				}
				
				// remove non-fadable
				Material[] materials = renderer.materials;
				bool invalidColor = true;
				for(int j = 0, jmax = materials.Length; j < jmax; j++)
				{
					if(!materials[j].HasProperty("_Color")) continue;
					
					invalidColor = false;
					break;
				}
				if(invalidColor)
				{
					worldObject.renderers.RemoveAt(i);
				}
			}
			
			// Frees the slack left by removed entries.
			worldObject.renderers.TrimExcess();
		}
		
		public IEnumerator FlyToBuilding(IPlacingBuilding building, float durationScale = 1)
		{
			if(building == null)
				yield break;
			
			Vector3 tartgetPosition = building.StaticToCenterPoint();
			
			Bounds buildingBounds = building.BuildingIconManager.GetBounds();
			
			// The target is the building's centre point raised by the building's full height
			// (twice extents.y).
			tartgetPosition += Vector3.up * (buildingBounds.extents.y * 2);
			
			var flyObject = gameObject;
			
			var flyEasing = IO.ConfigFile<MotionConfig>.Lazy.GetCurveEase("flyToStorage");
			
			var motionValue = new MotionValue<Vector3>()
			{
				easing = new SineEase(),
			};
			
			motionValue.from.UseConstant(flyObject.transform.position);
			motionValue.to.UseConstant(tartgetPosition);
			
			float distance = (motionValue.to.Value-motionValue.from.Value).magnitude;
			// Duration is distance / 15 × durationScale, clamped to 0.3–1 s: a distance of 9 gives
			// 0.6 s, and 30 gives 2, clamped to 1. The arc height is distance / 8, capped at 100,
			// so 9 gives 1.125.
			float duration = (distance/15*durationScale).Clamp(0.3f, 1f);
			float culmination = BRARIMEXMath.Min(100, distance/8);
			
			var moveMotion = flyObject.RequireComponent<AnonymousMotion>();
			moveMotion.Playback.Options.Duration(duration);
			moveMotion.Playback.Options.style = PlayStyle.Default;
			// The config curve "flyToStorage" drives the vertical rise, while the SineEase in
			// motionValue drives the straight-line travel.
			moveMotion.Driver = new FlyToBuildingMotionDriver(this, motionValue, flyEasing, culmination);
			moveMotion.PlayMotion();
				
			var motionDuration = moveMotion.Playback.Options.duration;
			
			var promise = moveMotion.WaitMotionComplete();
			var delay = motionDuration.Min(0.25f);
			
			// Waits until the remaining time is no more than min(duration, 0.25): for a 0.6 s
			// flight, the building's get-item animation starts 0.25 s before arrival. The
			// coroutine then waits for the motion to finish.
			while((1 - moveMotion.Normalized)*motionDuration > delay)
				yield return null;
		
			MecanimAnimationPlayer.TryPlay(building.BuildingIconManager.gameObject, "item_storage_getitem");
			
			yield return promise;
		}
		
		public IEnumerator FlyToHUD(GameEntity entity, float durationScale = 1)
		{
			// This queue entry has priority -999 and an empty Func; it stays pending until Finally
			// calls Complete, whether the flight routine succeeds or fails.
			var effectQueueObject = new GameQueueObject()
			{
				Priority = -999,
				Func = delegate(GameQueueObject o) 
				{
				},
			};
			
			Brineria.UI.WindowSystem.Mono.Queue.Enqueue(effectQueueObject);
			
			yield return FlyToHUDRoutine(entity, durationScale).AsPromise().Finally(effectQueueObject.Complete);
		}
		
		protected IEnumerator FlyToHUDRoutine(GameEntity entity, float durationScale = 1)
		{
			var iconEntity = entity.AsObject() as IHaveIcon;
			// Stays at the default AssetUri when the entity does not expose an icon.
			var iconUri = iconEntity != null ? iconEntity.GetIconPath() : default(Brineria.ResourceSystem.AssetUri);
			
			// show 2d icon in 3d position
			if(icon2DView != null)
				icon2DView.Render(new FlyIconState 
				{
					uri = iconUri, 
					position3D = follow,
					iconOnly = true,
				});
			
			var hudDestination = CalculateHUDDestination(entity).DestenationTransform;
			// Ends the routine before anything moves or changes layer.
			if(hudDestination == null)
			{
				Debug.LogError("Can't find hud destination for " + entity);
				yield break;
			}
			
			gameObject.TrySetActive(true);
			
			var flyObject = gameObject;

			var oldLayer = gameObject.layer;
			// The object flies on the Default layer; the original layer is restored at the end if
			// the object still exists.
			gameObject.layer = (int)Layers.Default;
			
			var flyTransform = flyObject.transform;
			var localScale = flyTransform.localScale;

			float minDuration = 5;
			float max = .5f;
			var duration = (minDuration*durationScale).Clamp(minDuration, max);
			

			// First lifts the object 5 units straight up over 0.7 s; the routine stops if the
			// transform is destroyed during this move.
			yield return flyTransform.LinearSmoothMove(transform.position, transform.position + Vector3.up*5, .7f);		// force up
			
			if(!flyTransform)
				yield break;
			
			
			var movePower = 2f;
			var moveMotionValue = new MotionValue<Vector3>
			{
				easing = new PowerEase
				{
					EaseMode = EasingMode.EaseOut,
					Power = movePower,
				},
			};
			
			
			moveMotionValue.from.UseConstant(flyTransform.position);
			// The target is re-evaluated on every step, so the flight tracks the HUD slot even if
			// it or the camera moves. The slot's rect centre becomes a screen point 1.5 units in
			// front of the main camera; the target is the zero vector when there is no main
			// camera.
			moveMotionValue.to.UseFunction(delegate 
			{
				var camera = UnityEngine.Camera.main;
				if(camera == null)
					return default(Vector3);
				
				var destinationRect = hudDestination.GetRect();
				var destinationCenter = destinationRect.center; 
				var destinationCanvas = hudDestination.GetRootCanvas();
				
				var destinationScreenPosition = destinationCanvas.CanvasToScreenPosition(destinationCenter);
				destinationScreenPosition.z = 1.5f;
				return camera.ScreenToWorldPoint(destinationScreenPosition);
			});

			var bounds = flyTransform.GetRenderBounds().size;
			var targetSize = hudDestination.GetBounds().size;
			targetSize.z = targetSize.x;
			targetSize *= 0.0015f;
			// The HUD slot size, with z set to x, is scaled by 0.0015, and the smallest per-axis
			// ratio to the current render size becomes the shrink factor. For example, a 100×80
			// slot gives 0.15, 0.12, 0.15; against bounds of 1.5, 1.5, 0.1 that gives 0.1, 0.08
			// and 1.5, so the factor is 0.08.
			var scale = (targetSize.x/bounds.x).Min((targetSize.y/bounds.y)).Min(targetSize.z/bounds.z);


			// take care of extreme cases
			if(Single.IsInfinity(scale) || Single.IsNaN(scale))
				scale = 0.003f;
			
			var scalePower = 2f;
			var scaleMotionValue = new MotionValue<Vector3>
			{
				easing = new PowerEase
				{
					EaseMode = EasingMode.EaseOut,
					Power = scalePower,
				},
			};
			
			scaleMotionValue.from.UseConstant(localScale);
			scaleMotionValue.to.UseConstant(localScale*scale);
			
			var motion = flyObject.RequireComponent<AnonymousMotionList>();
			motion.Playback.Options.Duration(duration);
			// Playback is linear because each driver's MotionValue applies its own power-2
			// ease-out.
			motion.Playback.Ease.EaseType = EaseType.Linear;
			motion.Playback.Options.style = PlayStyle.Once;
			motion.LazyDrivers.Add(new AnonymousMotionDriver<Vector3>(moveMotionValue, delegate 
			{
				return flyTransform.position;
			},delegate(Vector3 it) 
			{
				flyTransform.position = it;
			}));
			motion.LazyDrivers.Add(new AnonymousMotionDriver<Vector3>(scaleMotionValue, delegate 
			{
				return flyTransform.localScale;
			},delegate(Vector3 it) 
			{
				flyTransform.localScale = it;
			}));

			motion.PlayMotion();
			
			var promise = motion.WaitMotionComplete();

			yield return promise;
			
			
			// Ding
			WindowService.PlayerPropertiesHUD.ReceiveToStorage(entity);
			
			yield return new WaitForSeconds(0.1f);
			
			// clean up
			flyTransform.localScale = localScale;
			
			if(gameObject != null)
				gameObject.layer = oldLayer;
		}
		
		private IFlyResourceDestenation CalculateHUDDestination(GameEntity entity)
		{
            return WindowService.PlayerPropertiesHUD.GetDestenationPoint(entity);
		}
		
		
		public Vector3 Position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Vector3 LocalPosition
		{
			get { return transform.localPosition; }
			set { transform.localPosition = value; }
		}

		public Vector3 LocalEuler
		{
			get { return transform.localEulerAngles; }
			set { transform.localEulerAngles = value; }
		}

		public Vector3 LocalScale
		{
			get { return transform.localScale; }
			set { transform.localScale = value; }
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			icon2DView.TryDispose();
			icon2DView = null;
		}
		
		/// <summary>
		/// The 2D view's visibility follows this object's enabled state.
		/// </summary>
		protected virtual void OnEnable()
		{
			if(icon2DView != null) 
				icon2DView.SetVisible(true);	
		}
		
		protected virtual void OnDisable()
		{
			if(icon2DView != null) 
				icon2DView.SetVisible(false);
		}
		
	}
	
	/// <summary>
	/// Moves a target along a base path, adds a vertical arc and fades it out. The target must
	/// implement both ITransform and ICanFade, as UIWorldObject does.
	/// </summary>
	public class FlyToBuildingMotionDriver : AnonymousMotionDriver
	{
		protected readonly BRARIMEX.Unity.Engine.ITransform transform;
		protected readonly BRARIMEX.UI.ICanFade fadeable;
		protected readonly MotionValue<Vector3> motion;
		
		protected readonly IEasing riseEasing;
		protected float culmination;
		protected float rising;
		
		public FlyToBuildingMotionDriver(object target, MotionValue<Vector3> motion, IEasing riseEasing, float culmination)
		{
			this.transform = target as BRARIMEX.Unity.Engine.ITransform;
			this.fadeable = target as BRARIMEX.UI.ICanFade;
			this.motion = motion;
			
			this.riseEasing = riseEasing;
			this.culmination = culmination;
		}
	
		
		/// <summary>
		/// Last step's rise is removed before the base motion advances and the new rise is added
		/// afterwards, so the arc never builds up over the steps. For example, with culmination 2
		/// and a rise ease of 0.5, the point sits 1 unit above the base path. The stored rising
		/// value makes each driver usable for one flight only.
		/// </summary>
		public override void Simulate(float normalized)
		{
			var position = transform.Position;
			position.y -= rising;
			
			var advance = motion.AdvanceTo(position, normalized);
			
			rising = riseEasing.Ease(normalized)*culmination;
			
			advance.y += rising;
			transform.Position = advance;

			fadeable.Transparency = normalized;
		}
	}
}
