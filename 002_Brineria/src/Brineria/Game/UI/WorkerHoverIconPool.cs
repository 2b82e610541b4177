/*
 * Builds pooled, world-space worker hover icons: a worker texture quad in front of a white box
 * quad used for highlighting, both facing the camera with clamped camera scaling. The shared plane
 * mesh and a 100×100 white texture are built on the first Create only. WorkerHoverIcon keeps alpha
 * in its own field and pushes it to both quads, while visibility toggles both quads and the
 * collider. The pool activates and shows icons when they are acquired and deactivates and hides
 * them when they are returned; unlike the item drop pool, it never changes their parent.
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
	public class WorkerHoverIcon : Brineria.Game.UI.UIWorldObject
	{
		public MeshTexture workerTexture;
		public MeshTexture boxTexture;
		
		public FaceToCamera faceToCamera;
		public ScaleToCamera scaleToCamera;
		
		/// <summary>
		/// Alpha is stored in the field rather than averaged from renderers, and is pushed to both
		/// quads only when Property.Set reports a change.
		/// </summary>
		public override float Alpha
		{
			get { return alpha; }
			set { if(Property.Set(ref alpha, value)) OnAlphaChanged(); }
		}
		
		[Range(0,1)]
		[SerializeField]
		protected float alpha = 1;
		
		/***
		/*** overrides
		 */
		public override void SetVisible(bool isVisible)
		{
			// The GameObject's active state is left unchanged; only the two quads and the collider
			// are toggled, so a hidden icon also stops receiving pointer hits.
			if(workerTexture)
				workerTexture.SetVisible(isVisible);
			
			if(boxTexture)
				boxTexture.SetVisible(isVisible);
			
			if(collider)
				collider.enabled = isVisible;
		}
		
		protected override void Awake()
		{
			base.Awake();
			
			// Create adds no collider, so one is supplied here.
			if(!collider)
				collider = gameObject.AddComponent<BoxCollider>();
		}
		
		protected virtual void OnEnable()
		{
			// Re-applies the stored alpha each time the object is enabled.
			OnValidate();
		}
		
		protected virtual void OnValidate()
		{
			OnAlphaChanged();
		}
		
		protected virtual void OnAlphaChanged()
		{
			if(workerTexture != null) 
				workerTexture.Alpha = alpha;
			
			if(boxTexture != null) 
				boxTexture.Alpha = alpha;
		}	
	}
	
	public class WorkerHoverIconPool : BRARIMEX.Collections.Pool<WorkerHoverIcon>
	{
		protected static bool hasInit;
		protected static Mesh plane;
		protected static Texture2D blankTexture;
		
		static WorkerHoverIconPool()
		{
			Mono = new WorkerHoverIconPool();
		}
		
		public static WorkerHoverIconPool Mono { get; private set; }
		
		public WorkerHoverIconPool() : base(new QueueRepository<WorkerHoverIcon>())
		{
		}
		
		protected static void Init()
		{
			plane = Resources.Load<Mesh>("UI/Plane1x1W1L1VC");
			// Every pixel is set to white, and Apply uploads the result so the box material can
			// use it.
			blankTexture = new Texture2D(100, 100);
			for(int i = 0, imax = blankTexture.height; i < imax; ++i)
			{
				for(int j = 0, jmax = blankTexture.width; j < jmax; ++j)
				{
					blankTexture.SetPixel(j, i, Color.white);
				}
			}
			blankTexture.Apply();
		}
		
		public override WorkerHoverIcon Create()
		{
			// Shared resources are built when Property.Set first changes hasInit to true.
			if(Property.Set(ref hasInit, true)) Init();

			var container = new GameObject("[Worker]");
			container.transform.localScale = new Vector3(8, 8, 1);
			
			WorkerHoverIcon result = container.AddComponent<WorkerHoverIcon>();
			
			// face to camera
			result.faceToCamera = container.AddComponent<FaceToCamera>();
			result.faceToCamera.reverseFace = true;

			// scale to camera
			ScaleToCamera scale = container.AddComponent<ScaleToCamera>();
			scale.axisZ = false;
			scale.factor = 0.8f;
			scale.minScale = Vector3.one * 0.5f;
			scale.maxScale = Vector3.one * 1.75f;
			scale.useMinMaxScale = true;
			scale.updateBaseScale = true;
			scale.enabled = true;
			
			// 컨테이너
			// main icon //
			GameObject icon = new GameObject("[Icon]");
			icon.transform.parent = container.transform;
			// At 0.9 scale, the worker quad leaves a 5% rim of the full-size box visible on each
			// side. The -0.01 z offset keeps the two quads from being coplanar.
			icon.transform.localScale = new Vector3(0.9f, 0.9f, 1);
			icon.transform.localPosition = new Vector3(0, 0, -0.01f);
			
			result.workerTexture = icon.AddComponent<MeshTexture>();
			result.workerTexture.Mesh = plane;
			
			// for highlight
			GameObject box = new GameObject("[Box]");
			box.transform.parent = container.transform;
			box.transform.localScale = Vector3.one;
			
			result.boxTexture = box.AddComponent<MeshTexture>();
			// The box material is built from the shared white texture.
			result.boxTexture.Material = UITextureMaterials.GetMaterial(blankTexture);
			result.boxTexture.Mesh = plane;
			
			container.SetLayer((LayerMask)LayerMask.NameToLayer("3D-UI"), true);
			
			return result;
		}
		
		protected override void OnAcquire(WorkerHoverIcon value)
		{
			base.OnAcquire(value);
			
			// SetActive turns the object on, and SetVisible re-enables the quads and the collider.
			value.SetActive(true);
			value.SetVisible(true);
		}
		
		protected override void OnReturn(WorkerHoverIcon value)
		{
			base.OnReturn(value);
			
			value.SetActive(false);
			value.SetVisible(false);
		}
	}
}
