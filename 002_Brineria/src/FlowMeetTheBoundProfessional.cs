/*
 * Plays a one-time introduction scene in which a building's bound professional walks out and
 * performs a building-specific "meet_the" animation while the businessman quest giver looks on.
 * InitFlow checks everything beforehand: the scene has not yet played, the waypoints, the view
 * manager, the spawned views and a tagged meet_the clip. Only when all of these pass does
 * FlowInitialized become true, and DoInitialize resolves only then. DoStart runs Flow as a
 * cancelable coroutine and holds a window-queue entry until it settles. Focus changes switch the
 * repulsion area and the interaction lock on and off.
 */
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Buildings.Data;
using Brineria;
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.Waypoints;
using Brineria.UI;
using Promises;
using System;
using System.Collections;
using UnityEngine;
using BRARIMEX;
using Brineria.Game.AI.Runtime;

public class FlowMeetTheBoundProfessional : FlowFocusObject
{
    public const string FLOW_ALREADY_PLAYER = "FLOW_ALREADY_PLAYER";
    public const string FLOW_NO_MEETHE_ANIMATION = "FLOW_NO_MEETHE_ANIMATION";

    private PlayerIntroEntity intro;

    private Waypoint questGiverSpawnPoint;

    private bool FlowInitialized;

    NpcViewManager npcViewManager;

    NPCHumanoid professionalView;

    RuntimeProfessional professional;

    RuntimeSpecialCitizen questGiver;


    public FlowMeetTheBoundProfessional(PlayerBuilding playerBuilding)
    : base(playerBuilding)
    { }


    protected override void DoStart()
    {
        base.DoStart();

        FlowProcess = Flow().AsCancelable();

        // The entry's Func does nothing; Always completes the entry once FlowProcess settles,
        // whether it resolves or rejects.
        var queueObject = new GameQueueObject()
        {
            Context = this,
            Priority = -1000,
            Func = dim
        };

        WindowSystem.Mono.Queue.Enqueue(queueObject);

        FlowProcess.Always(queueObject.Complete);
    }

    static Action<GameQueueObject> dim = (a) => { };

    public override string GetName()
    {
        return "FlowMeetTheBoundProfessional";
    }

    protected override Promises.IPromise DoInitialize()
    {
        // Early exits without Fail still reject here, because FlowInitialized stays false. These
        // are a static professional, a missing meet or worker waypoint, and a missing
        // NpcViewManager.
        return InitFlow().AsPromise().Then(() => PromiseHelpers.StatementCheck(() => FlowInitialized));
    }

    protected IEnumerator InitFlow()
    {
        if( AITools.RequiresStaticProfessional( playerBuilding ) )
        {
            yield break;
        }

        buildingEntity = playerBuilding.GetBuilding();
        var buildingName = buildingEntity.Name;

        intro = GameService.ActivePlayer.Intro;

        if( intro.GetScenePlayed( buildingName ) )
        {
            Fail( FLOW_ALREADY_PLAYER );
            yield break;
        }

        // Each waypoint is reset before its lookup, so a value left from an earlier run cannot
        // pass the null checks; the spawn point falls back to the main entrance.
        spawnWaypoint = null;
        yield return AITools.ProfessionalSpawnWaypoint( playerBuilding ).Then( waypoint => spawnWaypoint = waypoint );
        if( spawnWaypoint == null )
        {
            yield return AITools.MainEntranceWaypoint( playerBuilding ).Then( waypoint => spawnWaypoint = waypoint );
        }

        professionalWaypoint = null;
        yield return AITools.ProfessionalMeetTheWaypoint( playerBuilding ).Then( waypoint => professionalWaypoint = waypoint );
        if( professionalWaypoint == null )
        {
            yield break;
        }

        workerWaypoint = null;
        yield return AITools.WorkerInteractionWaypoint( playerBuilding ).Then( waypoint => workerWaypoint = waypoint );
        if( workerWaypoint == null )
        {
            yield break;
        }
        questGiverSpawnPoint = GetQuestGiverSpawnPoint( workerWaypoint, professionalWaypoint );




        npcViewManager = BRARIMEX.ServiceLocation.Services.Get<NpcViewManager>();
        if( npcViewManager == null )
        {
            yield break;
        }

        questGiver = NpcTools.GetBusinessman();
        if( questGiver == null )
        {
            Fail( UNABLE_TO_GET_PROFESSIONAL );
            yield break;
        }

        questGiver.TrySpawnView();
        if( !questGiver.HasView )
        {
            Fail( UNABLE_TO_GET_PROFESSIONAL );
            yield break;
        }





        professional = npcCityManager.RequireBoundProfessional( playerBuilding );
        if( professional == null )
        {
            Fail( UNABLE_TO_GET_PROFESSIONAL );
            yield break;
        }

        professional.TrySpawnView();
        if( !professional.HasView )
        {
            Fail( UNABLE_TO_GET_PROFESSIONAL );
            yield break;
        }


        professional.SetFlow( this );


        professionalView = professional.humanoid;

        // ForceNextStrict must find a meet_the clip tagged with the building name; without one,
        // the already spawned professional is despawned again.
        var mecanimPlayer = MecanimAnimationPlayer.Get(professionalView.gameObject);
        var meetThe = mecanimPlayer.ForceNextStrict(
            "meet_the",
            info => info.HasTag( (Tag)buildingEntity.Name)
        );
        if( meetThe == null )
        {
            Fail( FLOW_NO_MEETHE_ANIMATION );
            professional.TryDespawnView();
            yield break;
        }

        FlowInitialized = true;
    }

    protected IEnumerator Flow()
    {
        FlowState = FlowState.Running;

        placingBuilding.InteractionsBlocked = true;
        CreateRepulsionOnProf();

        // to prevent it from playing again if the player quits the game
        intro.SetScenePlayed(buildingEntity.Name, true);

        // The camera position is read lazily by the teleport and look-at calls below.
        cameraTransform = CameraControl.Mono.gameObject.transform;
        FocusBuildingWaypoints(playerBuilding).AsPromise();

        yield return PromiseHelpers.Delay(1f);

        var tracker = professionalView.GetComponent<NpcHeadTracker>();
        if( ( bool )tracker )
        {
            tracker.trackEnabled = false;
        }

        questGiver.SetFlow(this);
        questGiver.humanoid.view.SetIconVisible( false );

        AlphaComponent.Fade(professionalView.gameObject, 0f, 1f, 1f);
        AlphaComponent.Fade(questGiver.humanoid.gameObject, -1f, 1f, 1f);

        // Remembers the quest giver's place so it can be restored after the scene.
        var takenFrom = questGiver.humanoid.transform.position;
        questGiver.humanoid.Engine.TeleportNow(
            this.questGiverSpawnPoint
        );

        yield return AITools.HardTeleport(
            professionalView,
            spawnWaypoint,
            () => cameraTransform.position
        );

        // The quest giver's run is not awaited and overlaps the professional's awaited walk to the
        // meet waypoint.
        questGiver.humanoid.Engine.RunToWaypoint(
            workerWaypoint, true, false
        );

        yield return professionalView.Engine.RunToWaypointNew(professionalWaypoint);

        yield return professionalView.transform.SetHorizontalEuler(professionalWaypoint.rotation.eulerAngles);

        questGiver.humanoid.view.SetCustomAnimation("surprised");

        yield return professionalView.PlayAnimation("meet_the");

        questGiver.humanoid.Activity = Activity.Stand;

        yield return professionalView.PlayAnimation("okay");

        questGiver.humanoid.transform.HorizontalLookAt(() => cameraTransform.position).AsPromise();

        yield return professionalView.Engine.RunToWaypointNew(spawnWaypoint);

        professional.TryDespawnView();

        // FlowState becomes Finished here, but the coroutine keeps running the quest giver's exit
        // below.
        placingBuilding.InteractionsBlocked = false;
        RemoveRepulsionArea();
        FlowState = FlowState.Finished;

        questGiver.humanoid.Activity = Activity.Okay;
        questGiver.humanoid.Engine.RunToWaypoint(professionalWaypoint, true, false);
        placingBuilding.BuildingIconManager.FlyResources(placingBuilding.PlayerBuildingEntity.CalculateCityEffect());

        var fadeTime = 0.3f;
        // Fades the quest giver out over 0.3 s, then fades it back in while it returns to its old
        // position and resumes wandering.
        AlphaComponent.Fade(questGiver.humanoid.gameObject, 1f, 0f, fadeTime);

        yield return new WaitForSeconds(fadeTime);

        AlphaComponent.Fade(questGiver.humanoid.gameObject, 0f, 1f, 0.3f);

        questGiver.humanoid.transform.position = takenFrom;
        questGiver.SetDefaultWandering();
        questGiver.BehaviorController.ApplyNextBehavior();
        questGiver.humanoid.view.SetIconDirty();
    }

    /// <summary>
    /// Matches NPCs in front of the building, except the professional and the quest giver, so the
    /// two scene actors are left out.
    /// </summary>
    private void CreateRepulsionOnProf()
    {
        CreateRepulsionArea( RepulsionArea.RepulsionAreaCoverage.Front, x =>
        {
            // 1. Targeting NPCs
            var pass = true;
            pass &= RepulsionArea.TargetNPC( x );

            // 2. Not specific NPCs
            pass &=
            (
                x.gameObject.transform != professionalView.transform &&
                x.gameObject.transform != questGiver.humanoid.transform     // questgiver
            );

            return pass;
        } );
    }

    /// <summary>
    /// Places a point two units past the worker waypoint, away from the professional, facing back
    /// along that line. Example: worker at (0,0,0) and professional at (0,0,4) gives a direction of
    /// (0,0,-1), a position of (0,0,-2) and a facing of +z. If both waypoints coincide, the
    /// direction is zero and the point lands on the worker waypoint.
    /// </summary>
    private static Waypoint GetQuestGiverSpawnPoint( Waypoint workerWaypoint, Waypoint professionalWaypoint )
    {
        var workerPos = workerWaypoint.position;
        var professionalPos = professionalWaypoint.position;
        var dirFromProf = ( workerPos - professionalPos ).normalized;
        var newPos = workerPos + ( dirFromProf * 2 );
        var newRotation = Quaternion.LookRotation( -dirFromProf );
        return new Waypoint( workerWaypoint.Owner, newPos, newRotation );
    }

    #region FLOW FOCUS OBJECT IMPLEMENTATION

    /// <summary>
    /// Regaining focus restores the repulsion area and the interaction lock that DoLoseFocus
    /// removed.
    /// </summary>
    protected override void DoGetFocus()
    {
        base.DoGetFocus();

        CreateRepulsionOnProf();
        placingBuilding.InteractionsBlocked = true;
    }

    protected override void DoLoseFocus()
    {
        base.DoLoseFocus();

        RemoveRepulsionArea();
        placingBuilding.InteractionsBlocked = false;
    }

    #endregion FLOW FOCUS OBJECT IMPLEMENTATION
}
