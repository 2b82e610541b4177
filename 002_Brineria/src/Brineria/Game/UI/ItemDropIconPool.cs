/*
 * Builds pooled, world-space item drop icons. The pool's Create assembles a GameObject with a
 * camera-facing, camera-scaled MeshTexture quad and an ItemDropIcon that forwards alpha and
 * visibility to that quad. Shared static state (the plane mesh and a root object that survives
 * scene loads) is built on the first Create only. Acquiring an icon activates it, shows it and
 * detaches it from any parent. Returning an icon deactivates it, hides it and parks it under the
 * root.
 */
using UnityEngine;
using BRARIMEX;
using BRARIMEX.UI;
using BRARIMEX.Utility;
using BRARIMEX.Collections;
using Brineria.Components;
using Brineria.UI;

namespace Brineria.Game.UI
{
	/// <summary>	Drop pattern icon. </summary>
	public class ItemDropIcon : Game.UI.UIWorldObject
	{
		public MeshTexture icon;

		public FaceToCamera faceToCamera;
		public ScaleToCamera scaleToCamera;
		
		/******************************************************************/
		/***
		/*** ItemDropIcon
		/***
		/******************************************************************/

		[Range(0,1)]
		[SerializeField]
		protected float alpha = 1;
		
		/// <summary>
		/// Replaces the base version, which averages the renderers' alpha: here alpha lives in the
		/// field and is only pushed to the icon, and only when Property.Set reports that the value
		/// changed.
		/// </summary>
		public override float Alpha
		{
			get { return alpha; }
			set { if(Property.Set(ref alpha, value)) OnAlphaChanged(); }
		}
		
		/***
		/*** overrides
		 */
		public override void SetVisible(bool isVisible)
		{
			// Only the MeshTexture is toggled, not the GameObject; the base SetVisible would
			// instead deactivate the whole object.
			if(icon)
				icon.SetVisible(isVisible);
		}
		
		protected override void Awake()
		{
			base.Awake();
			
			// Create never adds a collider, so Awake supplies a BoxCollider once base.Awake has
			// run.
			if(!collider)
				collider = gameObject.AddComponent<BoxCollider>();
		}
		
		protected virtual void OnEnable()
		{
			// Re-applies the stored alpha each time the object is enabled, for example when the
			// pool hands it out again.
			OnValidate();
		}
		
		protected virtual void OnValidate()
		{
			OnAlphaChanged();
		}

		protected virtual void OnAlphaChanged()
		{
			if(icon != null) 
				icon.Alpha = alpha;
		}
	}
	
	public class ItemDropIconPool : BRARIMEX.Collections.Pool<ItemDropIcon>
	{
		protected static bool hasInit;
		protected static Mesh plane;
		private	static GameObject root;
		
		/// <summary>
		/// Assigned in the static constructor, so the instance exists before any caller reads Mono.
		/// </summary>
		public static ItemDropIconPool Mono { get; private set; }	// Singleton

		static ItemDropIconPool()
		{
			Mono = new ItemDropIconPool();
		}
		
		public ItemDropIconPool() : base(new QueueRepository<ItemDropIcon>())
		{
		}
		
		protected static void Init()
		{
			plane = Resources.Load<Mesh>("UI/Plane1x1W1L1VC");
			
			// The root holds returned icons; DontDestroyOnLoad keeps it and its pooled children
			// alive across scene loads, and NotEditable stops it being edited in the inspector.
			root = new GameObject("[UIItemDropIcons]");
			root.hideFlags = HideFlags.NotEditable;
			GameObject.DontDestroyOnLoad(root);
		}
		
		/***
		/*** methods
		 */
		public override ItemDropIcon Create()
		{
			// Init is gated on Property.Set changing hasInit to true, so the shared mesh and root
			// are built lazily on the first Create.
			if(Property.Set(ref hasInit, true)) Init();
			
			var container = new GameObject("[Item]");
			container.transform.localScale = new Vector3(10, 10, 1);
			
			var result = container.AddComponent<ItemDropIcon>();
			
			// face to camera
			result.faceToCamera = container.AddComponent<FaceToCamera>();
			result.faceToCamera.reverseFace = true;

			// scale to cameraW
			result.scaleToCamera = container.AddComponent<ScaleToCamera>();
			result.scaleToCamera.enabled = true;
			result.scaleToCamera.updateBaseScale = true;
			result.scaleToCamera.axisZ = false;
				
			// main icon //
			result.icon = container.AddComponent<MeshTexture>();
			result.icon.Mesh = plane;
			// Each icon gets its own copy of the unlit transparent material, so changing one
			// icon's alpha does not change any other icon.
			result.icon.Material = new Material(UITextureMaterials.UnlitTransparent);
			
			// The MeshRenderer is already present because MeshTexture requires a MeshFilter and a
			// MeshRenderer.
			var renderer = container.GetComponent<MeshRenderer>();
			renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			renderer.receiveShadows = false;
			
			container.SetLayer((LayerMask)LayerMask.NameToLayer("3D-UI"), true);
			
			return result;
		}
		
		protected override void OnAcquire(ItemDropIcon value)
		{
			base.OnAcquire(value);
			
			// SetActive turns the GameObject back on, and SetVisible re-enables the MeshTexture
			// that OnReturn disabled.
			value.SetActive(true);
			value.SetVisible(true);
			
			// Detaches the icon from the pool root so it sits at the scene root until the caller
			// places it.
			value.transform.parent = null;
		}
		
		protected override void OnReturn(ItemDropIcon value)
		{
			base.OnReturn(value);
			
			value.SetActive(false);
			value.SetVisible(false);
			
			// Any icon returned here came from Create, so Init has already run and root is set.
			value.transform.parent = root.transform;
		}
	}
}
