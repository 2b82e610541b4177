/*
 * Drives the trader arrive and leave flows of player challenges from their lifecycle events. Each
 * handler filters the event, then TraderArrive or TraderLeave picks a flow by challenge type.
 * Arrival runs the challenge config's OnStart trigger through TaskService. Leaving runs the
 * OnComplete trigger and passes a callback that may remove the challenge's assigned prof. Only
 * OceanFest and Kakamora challenges reach a trigger.
 */
using System;
using Brineria.Game.Routing;
using Brineria.Game.UI;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX;
using Debug = UnityEngine.Debug;

namespace Brineria.Game {
  /// <summary>
  /// This is responsible to handle trader sequences visuals and logic
  /// -Handles leave and arrive of catupods in Ocean Festival or Kakamora
  /// </summary>
  class ChallengeViewController : IEventInjection {
    public ChallengeViewController() {
    }

    /// <summary>
    /// STEP_STOP and DONE share one handler, so both follow the same CanStart rule. Initialization
    /// and step start differ only in the arrive flag they pass on.
    /// </summary>
    public void InjectEvents(IEventDispatcher dispatcher) {
      dispatcher.Tie<PlayerChallenge>(PlayerChallengeEvent.INITIALIZED, OnChallengeInitialized);
      dispatcher.Tie<PlayerChallenge>(PlayerChallengeEvent.STEP_START, OnChallengeStepStart);
      dispatcher.Tie<PlayerChallenge>(PlayerChallengeEvent.EXPIRE, OnChallengeExpire);

      dispatcher.Tie<PlayerChallenge>(PlayerChallengeEvent.STEP_STOP, OnChallengeStopped);
      dispatcher.Tie<PlayerChallenge>(PlayerChallengeEvent.DONE, OnChallengeStopped);
      dispatcher.Tie<PlayerChallenge>(PlayerChallengeEvent.COLLECT, OnChallengeCollected);
    }

    void OnChallengeStopped(PlayerChallenge challenge) {
      if(challenge == null) { return; }
      // While CanStart() is true the challenge can still run again, so the trader stays. The leave
      // flow runs only once CanStart() returns false.
      if(challenge.Behaviour.CanStart()) { return; }

      TraderLeave(challenge);
    }

    void OnChallengeExpire(PlayerChallenge challenge) {
      if(challenge == null) { return; }

      // Expiry does not check CanStart, so the leave flow runs for any non-null challenge.
      TraderLeave(challenge);
    }

    void OnChallengeCollected(PlayerChallenge challenge) {
      if(challenge == null) { return; }
      if(challenge.Behaviour.CanStart()) { return; }

      TraderLeave(challenge);
    }

    void OnChallengeInitialized(PlayerChallenge challenge) {
      if(challenge == null) { return; }
      // A Disabled challenge gets no arrival. Every other status passes arrive as true, while step
      // start passes false.
      if(challenge.Status == ChallengeStatus.Disabled) { return; }

      TraderArrive(challenge, true);
    }

    void OnChallengeStepStart(PlayerChallenge playerChallenge) {
      if(playerChallenge == null) { return; }

      TraderArrive(playerChallenge, false);
    }

    void TraderLeave(PlayerChallenge challenge) {
      // Any type other than OceanFest or Kakamora falls to the default case and nothing happens.
      switch(challenge.Type) {
        case ChallengeType.OceanFest:
          OceanFestTraderLeave(challenge);
          break;

        case ChallengeType.Kakamora:
          KakamoraTraderLeave(challenge);
          break;

        default:
          break;
      }
    }

    void TraderArrive(PlayerChallenge challenge, bool arrive) {
      switch(challenge.Type) {
        case ChallengeType.OceanFest:
          OceanFestTraderArriveOrSpawn(challenge, arrive);
          break;

        case ChallengeType.Kakamora:
          KakamoraTraderArriveOrSpawn(challenge, arrive);
          break;

        default:
          break;
      }
    }

    void OceanFestTraderArriveOrSpawn(PlayerChallenge challenge,
      bool arrive = false) {
      EventTrigger startTrigger = challenge.Config.GetEventTrigger(TriggerType.OnStart);
      // The OnStart trigger gets an empty completion action, so arrival has no follow-up step.
      TaskService.ProcessTrigger(startTrigger, () => { });
    }

    void OceanFestTraderLeave(PlayerChallenge challenge) {
      EventTrigger completeTrigger = challenge.Config.GetEventTrigger(TriggerType.OnComplete);
      // The callback built by OnLeaveFlowComplete is handed to TaskService as the completion
      // action of the OnComplete trigger.
      TaskService.ProcessTrigger(completeTrigger, OnLeaveFlowComplete(challenge));
    }

    void KakamoraTraderArriveOrSpawn(PlayerChallenge challenge,
      bool arrive = false) {
      EventTrigger startTrigger = challenge.Config.GetEventTrigger(TriggerType.OnStart);
      TaskService.ProcessTrigger(startTrigger, () => { });
    }

    void KakamoraTraderLeave(PlayerChallenge challenge) {
      EventTrigger completeTrigger = challenge.Config.GetEventTrigger(TriggerType.OnComplete);
      TaskService.ProcessTrigger(completeTrigger, OnLeaveFlowComplete(challenge));
    }

    /// <summary>
    /// The closure captures the challenge. When it runs it checks again that the challenge and its
    /// Behaviour are non-null, and it removes the assigned prof only if ForceRemoveAssignedProf()
    /// returns true.
    /// </summary>
    Action OnLeaveFlowComplete(PlayerChallenge challange) {
      return () => {
        if(challange != null && challange.Behaviour != null
              && challange.Behaviour.ForceRemoveAssignedProf()) {
          challange.Behaviour.RemoveAssignedProf();
        }
      };
    }
  }
}
