/*
 * Animates a vehicle from its engine's speed after movement each frame. It sets the "moving" bool
 * on the vehicle's Animator and the driver's Animator, and spins the wheel transforms in
 * proportion to speed. It also seats a driver, either by giving a runtime NPC a driver behaviour
 * or by parenting the view under driverBone and swapping its animator controller. DetachDriver
 * reverses whichever path was taken, and the driver's angry state follows the AI's blocked flag.
 */
using System.Collections.Generic;
using Brineria.Game.UI;
using MonobehaviorExtensions;
using UnityEngine;
using Animator = UnityEngine.Animator;

namespace Brineria.Game.AI
{
	public class VehicleViewMecanim : VehicleView
	{
		#region WheelRotationAxis

		public enum WheelRotationAxis
		{
			None,
			Right,
			Left,
			Forward,
			Back
		}

		/// <summary>
		/// Maps the inspector choice to a local axis; None has no entry.
		/// </summary>
		protected static Dictionary<WheelRotationAxis, Vector3> wheelAxisMap = new Dictionary<WheelRotationAxis, Vector3>()
		{
			{ WheelRotationAxis.Right,  Vector3.right },
			{ WheelRotationAxis.Left,  Vector3.left },
			{ WheelRotationAxis.Forward,  Vector3.forward },
			{ WheelRotationAxis.Back,  Vector3.back }
		};
		
		public WheelRotationAxis frontWheelAxis = WheelRotationAxis.Right;
		public Vector3 frontRotationAxis = Vector3.right;
		public WheelRotationAxis rearWheelAxis = WheelRotationAxis.Right;
		public Vector3 rearRotationAxis = Vector3.right;
		public float wheelRotationRatio = 80.0f;

		[Space(10)]
		public Transform frontWheels;
		public Transform rearWheels;
		
		[Space(10)]
		public Transform driverBone;
		public Transform passengerBone;
		public RuntimeAnimatorController maleDriverController;
		public RuntimeAnimatorController femaleDriverController;

		#endregion
		#region support drivers

		public static readonly int MovingParam = Animator.StringToHash("moving");

		VehicleEngine engine;
		VehicleAI ai;
		Animator animator;

		PeopleView driver;
		RuntimeAnimatorController npcController;

		public Animator driverAnimator;

		#endregion

		protected override void Awake()
		{
			base.Awake();

			// Falls back to this transform, so parenting the driver always has a target.
			if(driverBone == null)
				driverBone = transform;
			if(passengerBone == null)
				passengerBone = transform;

			// Overwrites the serialized axis vectors from the enum choices. For None, TryGetValue
			// writes the default Vector3.zero.
			wheelAxisMap.TryGetValue(frontWheelAxis, out frontRotationAxis);
			wheelAxisMap.TryGetValue(rearWheelAxis, out rearRotationAxis);

			engine = GetComponent<VehicleEngine>();
			ai = GetComponent<VehicleAI>();
			animator = GetComponent<Animator>();

			// Without an engine there is no speed to read, so the component disables itself.
			if(engine == null)
				enabled = false;
		}

		void LateUpdate()
		{
			float speed = engine.speed;
			
			if(animator != null)
			{
				animator.SetBool(MovingParam, speed > 0);
			}
			
			if(driverAnimator != null)
			{
				driverAnimator.SetBool(MovingParam, speed > 0);
			}

			if(driver != null)
			{
				driver.SetAngry(ai.blocked);
			}
			
			// Wheels do not turn when the vehicle is stopped; the animator flags above are still
			// updated.
			if(speed <= 0)
				return;

			// The spin angle is deltaTime × speed × ratio. At speed 10, 60 fps and ratio 80, each
			// frame turns the wheels about 13.3 degrees.
			float rotate = Time.deltaTime * speed * wheelRotationRatio;
			if(frontWheels)
				frontWheels.Rotate(frontRotationAxis, rotate);
			if(rearWheels)
				rearWheels.Rotate(rearRotationAxis, rotate);
		}

		/// <summary>
		/// A driver with a runtime NPC gets a DriverBehaviorDescription applied at once. Otherwise
		/// the view itself is seated: its current controller is saved in npcController, replaced by
		/// a driver controller, and the view is parented under driverBone.
		/// </summary>
		public void AttachDriver(PeopleView driver)
		{
			this.driver = driver;

			var person = driver.humanoid.RuntimeNpc;
			if(person != null)
			{
				var behaviorDesc = new DriverBehaviorDescription(){vehicleView = this};
				
				person.BehaviorController.SetNextBehavior(behaviorDesc);
				person.BehaviorController.ApplyNextBehavior();
			}
			else
			{
				driver.SitInCar(this);

				driverAnimator = driver.GetComponent<Animator>();
				if(driverAnimator)
				{
					npcController = driverAnimator.runtimeAnimatorController;

					// Female drivers use femaleDriverController when one is assigned; every other
					// case falls back to maleDriverController.
					var behaviorController = (driver.Gender == NpcGender.Female && femaleDriverController != null) ? femaleDriverController : maleDriverController;
					NpcBehaviorController.ChangeRuntimeController(driverAnimator, behaviorController);
				}

				driver.transform.ChildTo(driverBone, Vector3.zero, Vector3.zero);
			}
		}

		/// <summary>
		/// Mirrors AttachDriver's two paths and returns null when no driver is attached. A runtime
		/// NPC goes back to default wandering and its peopleView is returned. Otherwise the saved
		/// controller is restored, the view is unparented and teleported by its humanoid's engine,
		/// and that view is returned.
		/// </summary>
		public PeopleView DetachDriver()
		{
			if(driver == null)
				return null;

			var person = driver.humanoid.RuntimeNpc;
			if(person != null)
			{
				person.SetDefaultWandering();
				person.BehaviorController.ApplyNextBehavior();
				driver = null;

				return person.peopleView;
			}
			else
			{
				var view = driver;
				driver.UnSitFromCar();
				if(driverAnimator)
					NpcBehaviorController.ChangeRuntimeController(driverAnimator, npcController);
				driver.transform.parent = null;
				driver.humanoid.Engine.TeleportToRandomPlace();
				driver = null;
				npcController = null;
				return view;
			}
		}

		public bool HasSriver()
		{
			return driver != null;
		}
	}
}
