/*
 * Sets CameraIn on an AlphaObject while the main camera's trigger stays in contact, and clears it
 * shortly after contact stops. OnTriggerStay resets a three-frame countdown, and OnUpdate counts
 * it down and clears the flag when it runs out. The AlphaObject is found lazily on this object or,
 * with broadCastToRoot, on the transform root.
 */
using System;
using Brineria;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;

public class CameraCollisionDetector : RemoteComponent, IDisposable, IComponent, IRuntimeComponent, IUpdateComponent, IInitializeComponent
{
	public bool broadCastToRoot;

	private AlphaObject alphaObject;

	private int framesBeforeExit;

	[ViewField]
	private bool cameraCollision;

	static CameraCollisionDetector()
	{
		// Registers how the factory constructs this component.
		Factory.Initialize<CameraCollisionDetector>(() => new CameraCollisionDetector());
	}

	private AlphaObject AlphaObject
	{
		get
		{
			// Cached after the first non-null result; a null result is retried on the next access.
			if (this.alphaObject != null)
			{
				return this.alphaObject;
			}
			if (this.broadCastToRoot)
			{
				Transform transform = this.Transform;
				if (transform != null)
				{
					this.alphaObject = AlphaObject.Require(transform.root.gameObject);
				}
			}
			else
			{
				this.alphaObject = AlphaObject.Require(this.gameObject);
			}
			return this.alphaObject;
		}
	}

	public static CameraCollisionDetector Get(GameObject gameObject)
	{
		return gameObject.GetRemoteComponent<CameraCollisionDetector>();
	}

	public static CameraCollisionDetector Require(GameObject gameObject)
	{
		return gameObject.RequireRemoteComponent<CameraCollisionDetector>();
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		RemoteComponent.RemoteEventUtility remoteEvents = this.RemoteEvents;
		remoteEvents.RequirePhysics();
		// The kinematic Rigidbody lets trigger-stay events arrive without physics moving the
		// object.
		UnityTools.RequireComponent<Rigidbody>(this.gameObject).isKinematic = true;
		remoteEvents.TriggerStay += new Action<GameObject, Collider>(this.OnTriggerStay);
	}

	public void OnUpdate()
	{
		if (!this.cameraCollision)
		{
			return;
		}
		// A stay sets the count to 3. With no further stays, updates give 2, 1 and 0, so the flag
		// clears on the third update.
		int framesLeft = --this.framesBeforeExit;
		if (framesLeft < 1)
		{
			this.cameraCollision = false;
			if (this.AlphaObject != null)
			{
				this.AlphaObject.CameraIn = false;
			}
		}
	}

	private void OnTriggerStay(GameObject source, Collider other)
	{
		if (!other.CompareTag("MainCamera"))
		{
			return;
		}
		CameraControl mono = CameraControl.Mono;
		// Orthographic cameras never trigger the fade.
		if (mono.camera.orthographic)
		{
			return;
		}
		// Once the camera is offset by more than 0.1 units, only the offset camera collider counts
		// as a hit.
		bool cameraIsOffset = mono != null && mono.offsetCameraTransform.localPosition.sqrMagnitude > 0.01f;
		if (cameraIsOffset && other != mono.unboundCamera.offsetCameraCollider)
		{
			return;
		}
		this.framesBeforeExit = 3;
		this.cameraCollision = true;
		if (this.AlphaObject != null)
		{
			this.AlphaObject.CameraIn = true;
		}
	}
}
