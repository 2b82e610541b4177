/*
 * Plays the opening celebration for a building: it spawns citizens in proportion to the building's
 * people effect, lines them up at a greeting waypoint, flies one person-resource from each
 * citizen, and then lets them wander off. Initialization is synchronous. It checks the building
 * type and open state, resolves the spawn, entrance and greeting waypoints, spawns citizen views
 * and launches the open effect, and it fails when no citizen could be spawned. Flow then stages
 * the crowd, running one ExecCitizen coroutine per citizen, and after that one FreeCitizen per
 * citizen. FinishFlow ends by releasing the queue entry, camera and UI blocks, and returning the
 * pooled citizen list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Wrappers;
using Cytera.Manimal.Json;
using Brineria;
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Waypoints;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class FlowMeetTheGreetingNPC : FlowFocusObject
{
    public const string NO_HUMANS_SPAWNED = "NO_HUMANS_SPAWNED";
    public const string WRONG_BUILDING_TYPE = "WRONG_BUILDING_TYPE";
    public const string BUILDING_CLOSED = "BUILDING_CLOSED";
    public const string WAYPOINT_ERROR = "WAYPOINT_ERROR";
    public const string WAYPOINT_ERROR_CLOSED = "WAYPOINT_ERROR_CLOSED";
    public const string FAILED_TO_FIND_SERVICE = "FAILED_TO_FIND_SERVICE";

    /// <summary>
    /// Passed only to LaunchOpenEffect during initialization.
    /// </summary>
    readonly CurrencyType currency;
    private Waypoint spawnPlace;
    private Waypoint actionPlace;

    /// <summary>
    /// Pooled list filled during initialization and returned to the pool in FinishFlow, after which
    /// it is null.
    /// </summary>
    protected List<RuntimeCitizen> citizens;

    private GameQueueObject queueObject;

    public FlowMeetTheGreetingNPC(PlayerBuilding playerBuilding, CurrencyType currency) : base(playerBuilding)
    {
        this.currency = currency;
    }

    protected override void DoStart()
    {
        base.DoStart();
        FlowProcess = Flow().AsCancelable();
    }

    public override String GetName() { return "FlowMeetTheGreetingNPC"; }

    protected override IPromise DoInitialize()
    {
        // Wraps the boolean check in a promise; on false, FailureReason has already been set.
        return PromiseHelpers.StatementCheck(SyncronousInitialization);
    }

    BuildingWaypoints waypoints;

    protected bool SyncronousInitialization()
    {
        if (AITools.RequiresStaticProfessional(playerBuilding))
        {
            FailureReason = WRONG_BUILDING_TYPE;
            return false;
        }

        if (!playerBuilding.IsOpen)
        {
            FailureReason = BUILDING_CLOSED;
            return false;
        }

        // выбираем основные узлы построки
        var wpManager = Services.Get<WaypointManager>();
        if (wpManager == null)
        {
            FailureReason = FAILED_TO_FIND_SERVICE;
            return false;
        }

        waypoints = wpManager.GetBuildingWaypoints(placingBuilding);
        if (waypoints == null)
        {
            FailureReason = WAYPOINT_ERROR;
            return false;
        }

        // получаем узлы
        spawnPlace =
            waypoints.GetWaypoint(WaypointsLayerCode.Pedestrian, wp => (wp.Type & WaypointType.Spawn) != 0);
        if (spawnPlace == null)
        {
            FailureReason = WAYPOINT_ERROR;
            return false;
        }

        // The spawn waypoint must exist and must also allow wandering.
        if (!spawnPlace.CanBeWandered)
        {
            FailureReason = WAYPOINT_ERROR_CLOSED;
            return false;
        }

        entranceWaypoint = waypoints.GetWaypoint(WaypointsLayerCode.Pedestrian,
            wp => (wp.Type & WaypointType.MainBuildingEntrance) != 0);
        if (entranceWaypoint == null)
        {
            FailureReason = WAYPOINT_ERROR;
            return false;
        }

        // Выбираем узел, в котором находятся жители
        actionPlace = waypoints.GetWaypoint(WaypointsLayerCode.Pedestrian,
            wp => wp.HasInteraction && wp.Interaction.animation == InteractionEntity.Animations.Greeting);
        // The greeting point is the first pedestrian waypoint whose interaction plays the Greeting
        // animation.
        if (actionPlace == null || !actionPlace.CanBeWandered)
        {
            FailureReason = WAYPOINT_ERROR;
            return false;
        }

        // The people value sets how many citizens to spawn. It is then zeroed before the first
        // FlyResources call, so each person is instead flown later from a citizen, one at a time,
        // through oneHumanoidResource.
        var cityRes = placingBuilding.PlayerBuildingEntity.CalculateCityEffect();
        var humanCount = cityRes.people;

        citizens = ListPool<RuntimeCitizen>.Lazy.Get();
        for (var i = 0; i < humanCount; i++)
        {
            // Takes a runtime citizen that currently has no view.
            var runTimeNpc = npcManager.GetCitizen(x => x.HasView == false);
            runTimeNpc.Mood = Brineria.Game.AI.Managers.Mood.Smile;

            runTimeNpc.Gender = (Random.value > 0.5f? NpcGender.Male : NpcGender.Female);
            var isOkay = npcCityManager.SpawnView(runTimeNpc);
            if (!isOkay)
            {
                Debug.Log("Unable to get a random view for citizen");
                // A failed view spawn only skips that citizen, so citizens.Count can end up below
                // humanCount.
                continue;
            }

            citizens.Add(runTimeNpc);
            runTimeNpc.SetFlow(this);
        }

        // Временно убираем добавочные монеты, чтобы потом вывести эти монеты дополнительно для красоты
        cityRes.people = 0;

        // Отображение ресурсов
        placingBuilding.BuildingIconManager.FlyResources(cityRes);
        placingBuilding.BuildingIconManager.LaunchOpenEffect(true, currency);

        // Если никого небыло заспавнено вернем false
        if (citizens.Count == 0)
        {
            // At this point the resources and the open effect have already been launched, even
            // though the flow fails.
            FailureReason = NO_HUMANS_SPAWNED;
            return false;
        }

        return true;
    }

    private IEnumerator ExecCitizen(RuntimeCitizen runtimeCitizen, CityResources resource, Waypoint entranceWaypoint,
        Waypoint wp, float delay)
    {
        // Each citizen's delay is larger than the previous one, which staggers the crowd.
        yield return new WaitForSeconds(delay);

        const float optimalSpeed = 10;

        var object3D = runtimeCitizen.humanoid.gameObject;

        // Fade the citizen in
        AlphaComponent.Fade(object3D, 0, 1, 1.5f);

        // The run to the entrance is started first. The speed is raised and the lineup waypoint is
        // added afterwards, and the yield below waits only for the run to the entrance.
        var goToEntrance = runtimeCitizen.humanoid.Engine.RunToWaypoint(entranceWaypoint);

        runtimeCitizen.engine.MaxPossibleSpeed = runtimeCitizen.engine.MaxSpeed = optimalSpeed;
        runtimeCitizen.engine.AddNode(wp);

        yield return goToEntrance;
        // The fly-out position falls back from the outfitter's chest bone to the view's ChestBone,
        // and then to two units above the humanoid.
        if (!VisualsStopped)
        {
            Vector3? flyPos = null;
            if (runtimeCitizen.peopleView.outfitter != null)
            {
                flyPos = runtimeCitizen.peopleView.outfitter.GetBoneByPosition(PeopleItemPosition.Chest)
                    .transform.position;
            }

            if (flyPos == null && runtimeCitizen.peopleView.ChestBone != null)
            {
                flyPos = runtimeCitizen.peopleView.ChestBone.transform.position;
            }

            if (flyPos == null)
                flyPos = runtimeCitizen.humanoid.transform.position + Vector3.up * 2;

            placingBuilding.BuildingIconManager.FlyResources(resource, LiveValue.Create(flyPos.Value));
        }

        // After the happy animation has had one second, the citizen is set back to standing.
        AITools.PerformNpcActivity(runtimeCitizen.humanoid, Activity.Happy);

        yield return new WaitForSeconds(1f);

        runtimeCitizen.humanoid.Activity = Activity.Stand;
    }

    private IEnumerator FreeCitizen(RuntimeCitizen runtimeCitizen, List<Waypoint> walkWaypoints)
    {
        yield return new WaitForSeconds(Random.Range(0f, 0.15f));

        // Only wanderer humanoids get the entrance, greeting point and spawn point added to their
        // trail.
        var humanoid = runtimeCitizen.humanoid as NPCWandererBehaviour;
        if (humanoid != null)
        {
          humanoid.TrailAdd(entranceWaypoint);
          humanoid.TrailAdd(actionPlace);
          humanoid.TrailAdd(spawnPlace);
        }

        //Запускаем гражданина по пути точек walkingWaypoints в рандомную точку маршрута
        runtimeCitizen.engine.RunToWaypoint(walkWaypoints.GetRandom(), false, false)
            .Done(() =>
            {
                //После достижения точки маршрута, возвращаем гражданина в дефолтное состояние
                //Чтобы он мог спокойно бегать кругами
                runtimeCitizen.SetDefaultWandering();
                // This callback runs after the coroutine has already ended, when the citizen
                // reaches the chosen walk waypoint.
                runtimeCitizen.BehaviorController.ApplyNextBehavior();
            });
    }

    protected IEnumerator Flow()
    {
        FlowState = FlowState.Running;

        var intro = GameService.ActivePlayer.Intro;
        string buildingName = buildingEntity.Name;

        // The scene is marked as played per building name, so the queue entry is only enqueued on
        // the first showing.
        if (!intro.GetScenePlayed(buildingName))
        {
            intro.SetScenePlayed(buildingName, true);

            queueObject = new GameQueueObject
            {
                Context = this,
                Priority = -1000,
                Func = (a) =>
                {
                }
            };
            
            //блочим очередь на окна (например кнопочку оббелиска)
            Queue.Enqueue(queueObject);
        }

        //Пауза
        yield return PromiseHelpers.Delay(0.5f);

        // Camera zoom and focus are skipped when visuals are stopped, but the citizens are still
        // staged.
        if (!VisualsStopped)
        {
            ZoomTheScene(0.9f);
            DoGetFocus();
        }

        // Скейлим размер рамки камеры в соответствии с кол-во жителей, limit = (2.00, 7.00)
        var scale = BRARIMEXMath.Clamp(citizens.Count / 1.25f, 2f, 7f);
        // задаем начальную точку старта
        var from = Vector3.left * scale;
        // задаем конечную точку старта
        var to = Vector3.right * scale;

        //Берем соседние узлы от узла на котором будет находиться граждане и выкидываем пешеходные зоны
        var adjancent = actionPlace.adjancent.Where(it =>
                (it.Type & WaypointType.Exit) == 0 && (it.Type & WaypointType.Entrance) == 0)
            .ToList();

        // задержка перед нажалом
        var delay = 0f;
        // Pooled list of per-citizen coroutines, awaited together and returned to the pool
        // afterwards.
        var humanoidAction = ListPool<IEnumerator>.Lazy.Get();
        // A single one-person resource shared by every citizen's fly-out.
        var oneHumanoidResource = new CityResources
        {
            people = 1
        };
        // кол-во жителей
        var count = citizens.Count;

        for (var i = 0; i < count; i++)
        {
            var citizen = citizens[i];
            if (citizen == null)
                continue;

            // Говорим движения гражданам телепортироваться на точку спавна
            citizen.engine.TeleportNow(spawnPlace);

            // Расчитываем позицию жителя (перебираем все граждане у заданного узла)
            var position = Vector3.Lerp(from, to, count > 1 ? (float)i / (count - 1) : 0.5f);
            // Citizens are spread evenly from -scale to +scale along the building's local X axis.
            // For example, with 5 citizens the scale is clamp(4, 2, 7) = 4, so the offsets are -4,
            // -2, 0, 2 and 4. A single citizen uses t = 0.5 and stands at the centre.
            // TransformVector applies the building's rotation and scale to the offset but not its
            // position.
            var wpPosition = actionPlace.position +
                             placingWrapper.RootGameObject.transform.TransformVector(position);
            // Расчитываем новый узел согласно ранее окоординированным точкам
            var randomWaypoint = new Waypoint(actionPlace.Owner, wpPosition, actionPlace.rotation)
            {
                adjancent = adjancent,
            };
            // Запускаем сопрограмму для граждан
            humanoidAction.Add(ExecCitizen(citizen, oneHumanoidResource, entranceWaypoint, randomWaypoint, delay));

            // с каждой итерацией прибавляем Задержку случайным числом из диапозона
            delay += Random.Range(0.15f, 0.2f);
        }

        // Воспроизводим звук радости толпы
        Services.Get<SoundManager>().PlaySound("happy_people");

        // Continues once every citizen has finished its greeting.
        yield return humanoidAction.WaitForAll();
        //Return temporary collection to the pool
        ListPool<IEnumerator>.Lazy.Return(humanoidAction);

        var walkWaypoints = ListPool<Waypoint>.Lazy.Get();

        // Collects pedestrian waypoints into walkWaypoints, using Entrance, Exit and Path as one
        // type mask and BuildingRoof and MainBuildingEntrance as the other.
        waypoints.GetWaypoints(
            WaypointsLayerCode.Pedestrian,
            WaypointType.Entrance | WaypointType.Exit | WaypointType.Path,
            WaypointType.BuildingRoof | WaypointType.MainBuildingEntrance,
            walkWaypoints
        );

        humanoidAction = ListPool<IEnumerator>.Lazy.Get();
        for (var i = 0; i < citizens.Count; i++)
        {
            var citizen = citizens[i];
            if (citizen == null)
                continue;

            humanoidAction.Add(FreeCitizen(citizen, walkWaypoints));
        }

        // Each FreeCitizen ends right after starting its run, so this waits only for the short
        // random delays and not for the citizens to arrive.
        yield return humanoidAction.WaitForAll();
        ListPool<IEnumerator>.Lazy.Return(humanoidAction);
        ListPool<Waypoint>.Lazy.Return(walkWaypoints);
        FinishFlow();
        FlowState = FlowState.Finished;
    }

    void FinishFlow()
    {
        // The queue object exists only when this was the first showing of the scene.
        if (queueObject != null)
        {
            queueObject.Complete();
            queueObject = null;
        }

        // Возвращаем камеру на единичку даже, если остаемся в локации
        Unfollow();

        RemoveBlockUI();
        RemoveBlockClocks();

        // Citizens are no longer tracked after this point; the Done callbacks in FreeCitizen keep
        // their own references.
        ListPool<RuntimeCitizen>.Lazy.Return(citizens);
        citizens = null;
    }

    // Смещение камеры
    private IPromise ZoomTheScene(float size)
    {
        var cameraPointView = CameraPointViewByLiveBounds.Get(NeedFollow);
        cameraPointView.SetMinMaxSize(size, size).UseZoneUI = true;

        var mainEntity = buildingEntity.buildingModules.FirstOrDefault(item => item.type == BuildingModuleType.Base);
        // Uses the Base module's height, or 6 when the building has no such module.
        var height = mainEntity != null ? mainEntity.height : 6f;

        var bounds = placingWrapper.objectWithBounds.Value;
        var boundCenter = bounds.center;
        var boundSize = bounds.size;
        // The bounds are stretched vertically to cover the building's height; for example, a
        // height of 10 gives a centre at y = 5 and a size of 10.
        boundCenter.y = height * 0.5f;
        boundSize.y = height;

        bounds.size = boundSize;
        bounds.center = boundCenter;

        cameraPointView.bounds.UseConstant(bounds);

        return ViewTo(cameraPointView);
    }

    // Следующие две подпрограммы являются управляющими
    // Для входа или выхода из маршрута

    protected override void DoGetFocus()
    {
        // Regaining focus re-applies the 0.9 zoom and blocks the clocks again; losing focus undoes
        // both.
        base.DoGetFocus();
        ZoomTheScene(0.9f);
        CreateBlockClocks();
    }

    protected override void DoLoseFocus()
    {
        base.DoLoseFocus();
        Unfollow();
        RemoveBlockClocks();
    }
}
