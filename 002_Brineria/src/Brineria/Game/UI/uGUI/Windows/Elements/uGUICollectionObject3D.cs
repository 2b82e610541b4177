/*
 * Shows one collection slot as either a 2D icon sprite or a pooled 3D prefab instance for an item
 * or a building. OnRepaint works out an asset key from the view data. Constructions and 2D mode
 * load a sprite asynchronously through iconRef. Items in 3D mode take an instance from a shared
 * per-key pool and parent it under Container3D. When the key changes, the old instance goes back
 * to its pool, and so under the hidden Library root, before the new one is taken; an unchanged key
 * only schedules a layout rebuild. Pointer events drive a hover scale motion and a click bounce
 * motion.
 */
using System;
using java.util;
using TMPro;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Engine;
using BRARIMEX.uGUI;
using BRARIMEX.UI;
using BRARIMEX.Unity;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Brineria.Motion;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;

using Brineria.Game.UI.Data;

namespace Brineria.Game.UI.uGUI.Windows.Elements
{

	public class uGUICollectionObject3D : uGUIElement
	{	
		public static readonly string ItemProperty			= "Item";
		public static readonly string Use2DProperty			= "Use2D";
		public static readonly string IsDoneProperty		= "IsDone";
		public static readonly string ConstructionProperty	= "Construction";

		/// <summary>
		/// Lazily created root named "#CITEM" that is kept inactive, so any pooled instance or
		/// placeholder parented under it is inactive in the hierarchy and therefore hidden.
		/// </summary>
		public static Transform Library
		{
			get
			{
				if(uGUICollectionObject3D._library != null) return uGUICollectionObject3D._library;
				uGUICollectionObject3D._library = new GameObject("#CITEM").transform;
				uGUICollectionObject3D._library.gameObject.SetActive(false);
				return uGUICollectionObject3D._library;
			}
		}

		/// <summary>
		/// One pool per asset key, built on first request by CreatePool and shared by every slot.
		/// </summary>
		public static readonly PoolDictionary<AssetUri, UnityObjectPool<GameObject>, GameObject>
														ObjectsRegistry	= new AnonymousPoolDictionary<AssetUri, UnityObjectPool<GameObject>, GameObject>(CreatePool);

		private static Transform						_library;

		protected readonly Reference					iconRef;

		protected GameObject							activeObject;
		protected AssetUri								activeObjectKey;
		protected UnityObjectPool<GameObject>			activeObjectPool;

		protected TransformScaleMotion					scaleMotion;
		protected TransformMoveMotion					offsetMotion;

		public readonly Linker							_		= new Linker();

		public uGUICollectionObject3D() : base()
		{
			// The callback receives the loaded resource and shows the 2D icon only when something
			// was actually loaded.
			this.iconRef = Reference.Create(
				(x) =>
				{
					this._.ObjectIcon2D.SetOverrideSprite(x.AsSprite());
					this._.ObjectIcon2D.TrySetActive(x.AsObject() != null);
				});
		}

		/// <summary>
		/// Loads the prefab from Resources using the key's text path. If nothing loads, a
		/// placeholder GameObject named after the path, with a TextMeshPro label showing the
		/// localized path text, becomes the pooled template. For a real prefab, its rotation is
		/// stored so OnObjectChanged can give instances the same local rotation.
		/// </summary>
		private static UnityObjectPool<GameObject> CreatePool(PoolDictionary<AssetUri, UnityObjectPool<GameObject>, GameObject> creator, AssetUri key)
		{
			string path = key.AsText(true, true, true);
			UnityObjectPool<GameObject> pool = new UnityObjectPool<GameObject>(new StackRepository<GameObject>())
			{
				Object = Resources.Load(path),
			};

			if(pool.Object == null)
			{
				GameObject placeholder = new GameObject(path);
				placeholder.transform.parent = Library;
				pool.Object = placeholder;
				TextMeshPro label = placeholder.AddComponent<TextMeshPro>();
				label.text = Lang.GetText(path);
			}
			else
			{
				Transform source = (pool.Object as GameObject).transform;
				pool.Rotation = source.rotation;
			}

			// Every pool hooks OnReturn, so returned instances are moved out of the UI and hidden
			// under Library.
			pool.Returned += OnReturn;
			return pool;
		}

		private static void OnReturn(Pool<GameObject> pool, GameObject obj)
		{
			if(obj != null) obj.transform.parent = Library;
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			UILinks.InitLinks(_, this.gameObject);

			// The 3D layout and the 3D done icon bubble their events, so pointer input on them
			// also reaches this element's own listener.
			uGUIEventListener listen3D = uGUIEventListener.Get(this._.Layout3D);
			if(listen3D) listen3D.EventRoute = EventRouting.Bubble;
			uGUIEventListener listen3Done = uGUIEventListener.Get(this._.DoneIcon3D);
			if(listen3Done) listen3Done.EventRoute = EventRouting.Bubble;		

			// Every visual part stays hidden until the first repaint decides between 2D and 3D.
			this._.Object2D.TrySetActive(false);
			this._.Object3D.TrySetActive(false);
			this._.DoneIcon2D.TrySetActive(false);
			this._.DoneIcon3D.TrySetActive(false);
			this._.ObjectIcon2D.TrySetActive(false);

			// The hover motion captures the scale at initialization: a scale of 1 animates to 1.2
			// over 0.15 s.
			this.scaleMotion = this.RequireComponent<TransformScaleMotion>(
					(x) => 
					{
						x.Playback.Options.Duration(0.15f);
						EaseTools.UseSineEase(x.Playback.Ease, EasingMode.EaseInOut);
						x.from.UseConstant(this.RectTransform.localScale);
						x.to.UseConstant(this.RectTransform.localScale * 1.2f);
					});

			// The click bounce moves the Offset child 30 units up in local space and back, as two
			// ping-pong cycles.
			this.offsetMotion = this._.Offset.RequireComponent<TransformMoveMotion>(
					(x) => 
					{
						x.Playback.Options.cycles = 2;
						x.Playback.Options.Duration(0.15f);
						x.Playback.Options.style = PlayStyle.PingPong;
						EaseTools.UseSineEase(x.Playback.Ease, EasingMode.EaseIn);
						x.to.UseConstant(new Vector3(0,30,0));
						x.coordinates = Space.Self;
					});

			this.EventListener.TrySubscribe(-1, this.OnEventTrace);
		}

		private void OnEventTrace(uGUIEventListener source)
		{
			UnityEngine.EventSystems.EventTriggerType eventType = source.EventType;

			switch(eventType)
			{
			// Enter and exit pass opposite directions to the same scale motion, so leaving the
			// slot reverses the hover enlargement.
			case UnityEngine.EventSystems.EventTriggerType.PointerEnter:
				this.scaleMotion.Continue(true);
				break;
			case UnityEngine.EventSystems.EventTriggerType.PointerExit:
				this.scaleMotion.Continue(false);
				break;
			case UnityEngine.EventSystems.EventTriggerType.PointerClick:
				if(this.offsetMotion)
				{
					// Clearing the cycle count lets a repeated click restart the bounce.
					this.offsetMotion.ClearCycles();
					this.offsetMotion.Continue(true);
				}
				break;
			default:
				break;
			}
		}

		protected override void OnRepaint()
		{
			base.OnRepaint();

			ItemEntity item = this.Item.GetItem();
			BuildingEntity construction = this.Construction;
			bool use2d = this.Use2D;
			// A construction is always drawn in 2D, whatever Use2D holds.
			bool anyIcon = use2d || construction != null;

			_.Object2D.TrySetActive(anyIcon);
			_.Object3D.TrySetActive(!anyIcon);

			// Only the done icon for the current mode is updated; the icon of the other mode keeps
			// its last state.
			if(anyIcon) this._.DoneIcon2D.TrySetActive(this.IsDone);
			else this._.DoneIcon3D.TrySetActive(this.IsDone);

			AssetUri key = default(AssetUri);
			// Key choice: an item in 2D uses its icon path, an item in 3D uses its prefab path, a
			// construction uses its icon path, and nothing selected leaves the default key.
			if(item != null) key = (use2d ? item.GetIconPath() : item.GetPrefabPath());
			else if(construction != null) key = construction.GetIconPath();

			if(activeObjectKey == key) this.Rebuild(); // Если объект прежний, то вывести обновления и перестроить layout
			else
			{
				OnObjectChanging();
				// The key has to be stored between the two calls, because OnObjectChanged reads
				// activeObjectKey to load the new object.
				this.activeObjectKey = key;
				OnObjectChanged();
			}
		}

		private void OnObjectChanging()
		{
			// The instance is released to the pool it came from, and the 2D sprite is cleared, so
			// a slot never shows leftovers from the previous key.
			if(activeObjectPool != null && this.activeObject != null) 
				this.activeObjectPool.Return(this.activeObject);

			this.activeObjectPool = null;
			this.activeObject = null;
			this._.ObjectIcon2D.SetSprite(null);
			this._.ObjectIcon2D.TrySetActive(false);
		}

		private void OnObjectChanged()
		{
			// An empty key leaves the slot blank after OnObjectChanging cleared it.
			if(activeObjectKey.IsEmpty) return;

			bool use2d = this.Use2D;
			BuildingEntity construction = this.Construction;
			bool anyIcon = use2d || construction != null;

			if(anyIcon)
			{
				GameResources.NextSprite(this.iconRef, activeObjectKey);
				return;
			}

			this.activeObjectPool = ObjectsRegistry.TryGetPool(activeObjectKey);
			this.activeObject = activeObjectPool.Get();
			Transform atf = activeObject.transform;
			atf.transform.parent = this._.Container3D;
			// Instances are reset to the container's origin at unit scale, with the rotation the
			// prefab had in its asset.
			atf.localPosition = Vector3.zero;
			atf.localScale = Vector3.one;
			atf.localRotation = activeObjectPool.Rotation;

			this.Rebuild(); // Перестроить layout
		}

		public ItemCount Item
		{
			get { return this.viewData.GetObject(uGUICollectionObject3D.ItemProperty) as ItemCount; }
			// Item and Construction exclude each other. Setting one to a non-null value clears the
			// other, and the recursion stops because that inner call receives null.
			set
			{
				this.ViewData[uGUICollectionObject3D.ItemProperty] = value;
				if(value != null) this.Construction = null;
			}
		}

		public BuildingEntity Construction
		{
			get { return this.viewData.GetObject(uGUICollectionObject3D.ConstructionProperty) as BuildingEntity; }
			set
			{
				this.ViewData[uGUICollectionObject3D.ConstructionProperty] = value;
				if(value != null) this.Item = null;
			}
		}

		public bool Use2D
		{
			get { return this.viewData.GetValue<bool>(uGUICollectionObject3D.Use2DProperty); }
			set { this.ViewData[uGUICollectionObject3D.Use2DProperty] = value; }
		}

		public bool IsDone
		{
			get { return this.viewData.GetValue<bool>(uGUICollectionObject3D.IsDoneProperty); }
			set { this.ViewData[uGUICollectionObject3D.IsDoneProperty] = value; }
		}

		/// <summary>
		/// Schedules a layout rebuild on the cached elements of the 3D layout rather than
		/// rebuilding immediately.
		/// </summary>
		public void Rebuild()
		{
			this._.Layout3DElements.SubscribeForLayoutRebuild();
		}
	}

	/// <summary>
	/// Maps named child objects of the slot to typed accessors. Layout3DElements is created once
	/// over Layout3D and cached after that.
	/// </summary>
	public class Linker : UILinksStore
	{
		public GameObject		Object3D		{ get { return this["OBJECT_3D"]; } }
		public Image			DoneIcon3D		{ get { return this.GetComponentByObject<Image>("DONE_ICON_3D"); } }

		public CanvasElements	Layout3DElements
		{
			get { return this.RequireCacheObject<CanvasElements>("OBJECT_3D_LAYOUT_ELEMENTS", (x) => new CanvasElements(this.Layout3D, false)); }
		}

		public Transform		Container3D		{ get { return this["OBJECT_3D_CONTAINER"].TryTransform(); } }
		public Transform		Layout3D		{ get { return this["OBJECT_3D_LAYOUT"].TryTransform(); } }
		public Transform		Offset			{ get { return this["OFFSET"].TryTransform(); } }

		public GameObject		Object2D		{ get { return this["OBJECT_2D"]; } }
		public Image			ObjectIcon2D	{ get { return this.GetComponentByObject<Image>("OBJECT_ICON_2D"); } }
		public Image			DoneIcon2D		{ get { return this.GetComponentByObject<Image>("DONE_ICON_2D"); } }
	}
}
