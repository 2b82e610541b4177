/*
 * Runs the arrival of a professional NPC for a requested building at the helipad building. The
 * professional is bound and its animation items preloaded. It is placed hidden at a spawn marker,
 * then plays arrival and greeting clips while the camera zooms in two stages. Afterwards a bubble
 * opens the store focused on the requested building. The Flow coroutine then polls CanFinish every
 * frame before marking itself Finished. flowProgress records how far the sequence got, and
 * DoGetFocus uses it to decide whether to re-show the bubble and which zoom to restore.
 * Initialization fails with NO_HELIPAD_BUILDING when no helipad building exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using MonobehaviorExtensions;
using UnityEngine.Assertions;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI.uGUI.Windows;
using CityBuilder.Buildings.Data;
using Brineria.Motion;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using BRARIMEX.Extensions;
using CityBuilder.Buildings.Wrappers;
using Promises;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI;
using Brineria.UI;
using Brineria.UI.uGUI;

namespace Brineria.Game.AI
{
    public class FlowProfessionalArrives : FlowFocusObject
	{
		/// <summary>
		/// Failure reason CanInitialize passes to Fail when no helipad building is found.
		/// </summary>
		public const string NO_HELIPAD_BUILDING = "NO_HELIPAD_BUILDING";

        protected BuildingEntity requestedBuilding;
        protected NPCHumanoid professionalView;

        /// <summary>
        /// The numeric order matters: FocusProfessional compares these values as ints.
        /// </summary>
        public enum FlowProgress
        {
            None         = 0,
            ProfArriving = 1,     
            ProfArrived  = 2,   
            ProfWaved    = 3,  
            ProfAsksForBuilding = 4
        }

        public FlowProgress flowProgress;

        private RuntimeProfessional professional;
 
        /// <summary>
        /// This constructor only forwards the player building; requestedBuilding and the NPC
        /// managers are assigned only by the BuildingEntity constructor.
        /// </summary>
        public FlowProfessionalArrives(PlayerBuilding playerBuilding):base(playerBuilding)
        {
        }
		

		public FlowProfessionalArrives(BuildingEntity buildingEntity)
		{
			requestedBuilding = buildingEntity;
			// The flow is placed on the helipad building, not on the requested one. When there is
			// none, only the managers are set and CanInitialize later fails.
			placingBuilding = BuildingManager.GetHelipadBuilding();
			if(placingBuilding != null){
				playerBuilding  = placingBuilding.PlayerBuildingEntity;
				placingWrapper  = placingBuilding.PlacingWrapper;
				camera = CameraControl.Mono;
				this.buildingEntity = placingBuilding.BuildingEntity;
			}

			npcManager = Services.Get<NpcManager> ();
			npcCityManager = Services.Get<NpcCityManager> ();
		}

		public static Transform GetHelipad(){
			IPlacingBuilding helipadBuilding = BuildingManager.GetHelipadBuilding();

			Transform helipad = null;

			if(helipadBuilding != null){
				// Takes the first transform under the helipad building whose name starts with
				// "helipad". An occluder is required on it each time this is called.
				helipad = helipadBuilding.PlacingWrapper.RootGameObject.transform.FindByMatch (t => t.name.StartsWith ("helipad"));

				if (helipad != null) {
					HighlightService.RequireOccluder (helipad.gameObject);
				}
			}

			return helipad;
		}

        public static Transform CameraTargetPosition()
        {
			var helipad = GetHelipad ();
			if (helipad == null) {
				return null;
			}

            // The marker is created once under the helipad and found by name afterwards, so
            // repeated calls return the same transform. Null is returned when no helipad exists.
            var t = helipad.FindChild("HELITARGET");
            if (t != null)
            {
                return t;
            }

            var obj = new GameObject("HELITARGET");
					   obj.ChildTo(helipad,new Vector3(0, 0, 6),new Vector3(290,0,270));
            return obj.transform;
        }
        
        public static Transform ProfTargetPosition()
        {
			var helipad = GetHelipad ();
			if (helipad == null) {
				return null;
			}

            // Same lazy creation as the camera marker. This one is the NPC's spawn and facing
            // point.
            var t = helipad.FindChild("PROFTARGET");
            if (t != null)
            {
                return t;
            }

            var obj = new GameObject("PROFTARGET");
					   obj.ChildTo(helipad, new Vector3(0, -2.39f, 3.1f), new Vector3(300, 0, 270));
            return obj.transform;
        }

        /// <summary>
        /// Set from outside. It ends the wait loop at the end of Flow.
        /// </summary>
        public bool CanFinish { get; set; }

        public override string GetName()
        {
            return "FlowProfessionalArrives";
        }

		protected override IPromise DoInitialize()
		{
			// Rejects initialization when there is no helipad building or the flow has already
			// failed.
			return PromiseHelpers.StatementCheck(()=>CanInitialize() && !Failed, FailureReason);
		}
        
		protected override void DoStart ()
        {
            base.DoStart ();

            // UI focus is taken before the coroutine starts. FlowProcess holds the coroutine so it
            // can be cancelled.
            GotFocus(FocusService.Mono.UI);
			FlowProcess = Flow().AsCancelable ();

        }

		protected bool CanInitialize()
		{
			bool haveHelipadBuiding = placingBuilding != null;

			if(!haveHelipadBuiding)
			{
				Fail(NO_HELIPAD_BUILDING);
				return false;
			}

			return true;
		}

        /// <summary>
        /// Collects the non-empty item names from the clip's operations and loads the pooled items
        /// the pool returns. It waits one frame at a time until every one reports
        /// ResourceLoadingDone, then releases them. A clip with no operations returns immediately.
        /// </summary>
        public IEnumerator WarmUpAnimationItems(AnimationPlaybackInfo animationPlaybackInfo)
        {
            if (animationPlaybackInfo.itemOperations.IsNullOrEmpty())
            {
                yield break;
            }

            var itemNames = new List<string>();
            var items = new List<RuntimePeopleItem>();
            foreach (var operation in animationPlaybackInfo.itemOperations)
            {
                if (!TextUtils.IsNullOrEmpty(operation.itemName))
                {
                    itemNames.Add(operation.itemName);
                }
            }

            foreach (var itemName in itemNames)
            {
                var item = RuntimePeopleItemPool.Mono.Get(itemName);
                if (item != null)
                {
                    items.Add(item);
                    item.Load();
                }
            }

            while (!items.All(x => x.ResourceLoadingDone))
            {
                yield return null;
            }

            foreach (var item in items)
            {
                item.Release();
            }
        }

        protected IEnumerator Flow()
        {
            FlowState = FlowState.Running;
            
            var monoFlow = BuildingOpeningFlowService.Mono;

            var profSpawnTransform = ProfTargetPosition();

            flowProgress = FlowProgress.ProfArriving;

            // Stops any running camera tween so the zooms below start from where the camera is.
            camera.StopTween();

            //得到presenter和view
			professional = npcCityManager.RequireBoundProfessional(requestedBuilding);
            if (professional == null)
            {
                Fail(Brineria.Game.AI.FlowProfessionalArrives.UNABLE_TO_GET_PROFESSIONAL);
				yield break;
            }
			professional.model.IsFake = true;

            if (!professional.HasView)
            {
                Fail(Brineria.Game.AI.FlowProfessionalArrives.UNABLE_TO_GET_PROFESSIONAL);
				yield break;
            }
            
            professional.SetFlow(this);
            professionalView = professional.humanoid;
            
            BuildingOpeningFlowService.BindProfessional(professional);
            
            //预加载的动画
            var animationPlayer        = MecanimAnimationPlayer.Get (professionalView.gameObject);
            var animationStateTrackder = AnimatorStateTracker.Get (professionalView.gameObject);

            // The strict match from ArrivalPredicate is tried first. When it finds nothing, any
            // untagged profarrival clip is used instead.
            var arrivalAnimation = animationPlayer.ForceNextStrict("profarrival", info => ArrivalPredicate(info, monoFlow.buildingEntity));
            if (arrivalAnimation == null)
            {
                arrivalAnimation = animationPlayer.ForceNext("profarrival", info => TextUtils.IsNullOrEmpty(info.tag));
            }
            // meet_the is only chosen when tagged with the building name; when null it is skipped
            // after the arrival.
            var meetThe = animationPlayer.ForceNextStrict("meet_the", info => info.HasTag(monoFlow.buildingEntity.Name));
            var animationInfos = new List<AnimationPlaybackInfo>
			                         {
				                         arrivalAnimation,
				                         meetThe
			                         };
            // Waits until the items used by both clips are loaded, so props appear when the clips
            // start.
            yield return RuntimePeopleItemPool.Mono.WarmUpItems(animationInfos);
            
            professionalView.OccupiedBuilding = placingBuilding;
            //禁止渲染
            var profRendererDisabler = professionalView.gameObject.DisableRenderers();
            //第一帧要设置否者动画不播，（本来确定还有一帧，但是现在好像还是没有）
            {
                // While hidden, the NPC turns over 0.3 s toward a point one unit along the spawn
                // marker's forward.
                professionalView.transform.position = profSpawnTransform.position;
                var lookPos = profSpawnTransform.position + profSpawnTransform.forward * 1f;

                yield return AITools.HorizontalLookAt(professionalView, () => lookPos, 0.3f);
            }
            //设置位置
            professionalView.transform.position = profSpawnTransform.position;
            //开始转镜头
            var cameraArrival = CameraArrival().AsPromise();
            //开始调用动画
            var heliArrival = professionalView.PlayAnimation("profarrival", "idle", -1, false);
            //开始表现过程
            flowProgress              = FlowProgress.ProfArrived;
            
            //等到下面的	动画播	放完再显示
            var defaultStateName = animationPlayer.DefaultStateName();
            // Renderers come back only after the animator reaches the default state's transition
            // end, or after 0.3 s when there is none. This keeps the NPC's pre-clip pose out of
            // view.
            if (!TextUtils.IsNullOrEmpty(defaultStateName))
            {
                yield return animationStateTrackder.WaitForTransitionEnd(defaultStateName);
            }
            else
            {
                //如果不存在，等待一个可以通过预览的时间
                yield return new WaitForSeconds(0.3f);
            }
            //开启
            profRendererDisabler.Dispose();

			// Waits for the whole arrival clip before the meet and greet clips.
			yield return heliArrival;

            if (meetThe != null)
            {
                yield return professionalView.PlayAnimation("meet_the", "idle", -1, false);
            }
            

            MecanimAnimationPlayer profAnimationPlayer = MecanimAnimationPlayer.Get(professionalView.gameObject);
            // Plays greet then needitem in turn, returning to idle.
            yield return profAnimationPlayer.PlayeQueue(new List<string>() {"greet", "needitem"} ,"idle");

            flowProgress     = FlowProgress.ProfWaved;
            flowProgress     = FlowProgress.ProfAsksForBuilding;

            // The bubble below is shown even when visuals are stopped; only the camera wait
            // depends on it.
            if (!VisualsStopped)
            {
                DisplayBuildBar(professionalView);
            }

            DisplayBuildBubble(professionalView);

            if (!VisualsStopped)
            {
                //等到摄像头绕圆完毕
                yield return cameraArrival;
            }
            
            // Reported only after the animations and, if visuals run, the camera move have
            // finished.
            BuildingOpeningFlowService.ProfessionalArrivedOnChopper();
            
            //Stay ready here until the player did click construct
            while (!CanFinish) {
                yield return null;
            }

            //Finish already
            FlowState = FlowState.Finished;
        }

        /// <summary>
        /// For a requested building with ID 110 the clip is chosen by a state name containing
        /// "helicopter". Otherwise the clip must be tagged with the passed entity's ID as text; for
        /// example, ID 42 needs the tag "42".
        /// </summary>
        private bool ArrivalPredicate(AnimationPlaybackInfo info, BuildingEntity entity)
        {
            ///光阴社使用特殊的动画
            if (requestedBuilding.ID == 110)
            {
                return info.stateName.Contains("helicopter");
            }
            return info.HasTag(entity.ID.ToString());
        }
        


        /// <summary>
        /// Zooms out to distance 140 on the camera marker and waits for that move's timeline to
        /// complete. Then, unless visuals stopped, it eases in to distance 20.
        /// </summary>
        protected IEnumerator CameraArrival()
        {
            FirstZoom();
            while (!camera.moveTimeline.IsComplete)
            {
                yield return null;
            }
            if (!VisualsStopped)
            {
                SecondZoom(true);
            }
        }

        /// <summary>
        /// In smooth mode the move uses the "chopperCamera" curve, and its duration is the time of
        /// the curve's last key; a last key at 2.5 gives a 2.5 s move. After the motion, ViewTo
        /// repeats the same target. Non-smooth mode goes straight to ViewTo.
        /// </summary>
        private void SecondZoom(bool smooth)
        {
            var cameraFocusTransform = CameraTargetPosition();
            if (smooth)
            {
                var easeConfig = ConfigService.MotionConfig.GetCurve("chopperCamera");
                Unfollow ();
                camera.ViewToPoint(cameraFocusTransform.position, -cameraFocusTransform.forward, 20);
				camera.defaultMove.easing = new CurveEase(easeConfig);
                camera.moveTimeline.Duration = easeConfig.curve[easeConfig.curve.length-1].time;
                camera.WaitForMotionComplete ().Done (()=> ViewTo(cameraFocusTransform.position, -cameraFocusTransform.forward, 20));
            }
            else
            {
                ViewTo(cameraFocusTransform.position, -cameraFocusTransform.forward, 20);
            }
        }

        /// <summary>
        /// Looks at the camera marker from distance 140 against its forward, the wide view used
        /// before the NPC has arrived.
        /// </summary>
        private void FirstZoom()
        {
            var t = CameraTargetPosition();
            Unfollow();
			camera.ViewToPoint(t.position, -t.forward, 140);
        }
        #region  气泡相关
        
		/// <summary>
		/// Builds the bubble once per NPC; when prof.Bubble is already set, nothing happens.
		/// Clicking it opens the store focused on the requested building.
		/// </summary>
		protected void DisplayBuildBubble (NPCHumanoid prof)
		{
            if (prof.Bubble == null)
            {
                var needItemWindow = uGUIRegistry.Mono.GetObject<Brineria.Game.UI.uGUI.Windows.uGUICreatureContextBubble>().CloneAsIs ();
                needItemWindow.Data.OnClick           = (ItemCount a) =>
                    {
                        var ui = WindowService.StoreUI;
                        //At this same frame, the "building placement tool" might search buildings that cannot show on the screen, to eliminate the "indicator arrows"
                        //we have to force a search a round the prof's position
                        var buildingPlaceTool = Services.Get<BuildingPlacementTool>();
                        if (buildingPlaceTool != null){
                            buildingPlaceTool.ForceNextSearchAround(prof.transform.position);
                        }
						ui.FocusConstruction(requestedBuilding.ID);
                        ui.Open (true);
                    };

				needItemWindow.Data.DisplayProfConstruction (BuildingOpeningFlowService.Mono.buildingEntity);

                // Each evaluation sticks the bubble 3 units above the NPC. Once the NPC is gone it
                // closes and disposes the bubble and returns a zero vector.
                needItemWindow.Data.StickPoint.UseFunction(() =>
                    {
                        if (prof == null)
                        {
                            needItemWindow.Close(true, x => x.Dispose());

                            return default(Vector3);
                        }
                        return prof.transform.position + Vector3.up * 3;
                    }, false);

                prof.Bubble = needItemWindow;

                needItemWindow.Open (true);
            }
        }              

        protected void DisplayBuildBar (NPCHumanoid prof)
        {
		}
        #endregion
        
        protected override void DoLoseFocus ()
        {
            base.DoLoseFocus ();
            Debug.Log ("ProfArrives lost focus");
            Unfollow();
        }


        protected override void DoGetFocus ()
        {
            base.DoGetFocus ();
            if (FlowState == FlowState.None)
            {
                return;
            }
            Debug.Log ("ProfArrives received focus");
            
            bool showCreate = true;
            // The build bar is offered in every service status except these three.
            showCreate &= BuildingOpeningFlowService.Mono.status != BuildingOpeningFlowStatus.None;
            showCreate &= BuildingOpeningFlowService.Mono.status != BuildingOpeningFlowStatus.ProfessionalBeforeJump;
            showCreate &= BuildingOpeningFlowService.Mono.status != BuildingOpeningFlowStatus.WaitingForConstructionFinish;
            
            // The bubble is re-shown only once the sequence has reached the point where the NPC
            // asks for the building.
            bool showBubble = flowProgress == FlowProgress.ProfAsksForBuilding; 
            
            if (showCreate)
            {
                DisplayBuildBar(professionalView);
            }
            if(showBubble)
            {
                DisplayBuildBubble(professionalView);
            }
            
            FocusProfessional();
        }

        protected void FocusProfessional()
        {
            // Before ProfArrived, for example while ProfArriving (1), refocus uses the wide first
            // zoom. From ProfArrived on, the camera is placed at the close view without easing.
            if ((int) flowProgress < (int) FlowProgress.ProfArrived)
            {
               FirstZoom();
            }
            else
            {
                SecondZoom(false);
            }
        }
    }
}
