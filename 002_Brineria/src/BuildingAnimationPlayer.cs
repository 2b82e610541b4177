/*
 * Drives a building's tap, drop, contract and remove animations through a legacy Animation
 * component, a Mecanim Animator, or both. Awake caches the components and the first legacy clip's
 * state, and Play sends each BuildingAnimationState to one routine. With an Animator present, each
 * routine sets the controller's "playing" bool when it exists. It then passes an action name to
 * the lazily fetched MecanimAnimationPlayer, which plays or queues it. The legacy clip is
 * cross-faded in only when a contract starts, and other states stop it.
 */
using System;
using Brineria;
using BRARIMEX.Utility;
using UnityEngine;

/// <summary>
/// This is temporary as mecanim takes over (legacy) animations
/// </summary>
public class BuildingAnimationPlayer : MonoBehaviour
{
    [Obsolete]
    protected Animation animationComponent;
    /// <summary>
    /// First clip state found on the legacy Animation in Awake, or null when there is none. Inside
    /// Play, the parameter of the same name hides this field.
    /// </summary>
    [Obsolete]
    protected AnimationState state;

    public Animator animatorComponent;
    protected MecanimAnimationPlayer mecanimAnimationPlayer;

    protected AnimatorProperty PLAYING = "playing";

    public MecanimAnimationPlayer AnimationPlayer
    {
        get
        {
            // The player is fetched once and cached. If Get returns null, the lookup is repeated
            // on the next access rather than caching the null.
            return mecanimAnimationPlayer ?? (mecanimAnimationPlayer = MecanimAnimationPlayer.Get(gameObject));
        }
    }

    void Awake()
    {
        animationComponent = UnityTools.GetComponentQuick<Animation>(this);
        animatorComponent = UnityTools.GetComponentQuick<Animator>(this);
        // With neither component present, state stays null and every later legacy branch is
        // skipped.
        if (animatorComponent == null && animationComponent == null) return;

        if (animationComponent != null)
        {
            // Auto-play is turned off and any running clip is stopped, so nothing animates until
            // Play is called.
            animationComponent.playAutomatically = false;
            animationComponent.Stop();

            int count = animationComponent.GetClipCount();
            if (count >= 0)
            {
                // Enumerating an Animation yields its AnimationStates. Only the first is kept, and
                // the as-cast leaves state null for any other item type.
                var enumerator = animationComponent.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    state = (enumerator.Current as AnimationState);
                }
            }
        }
    }

    /// <summary>
    /// Any value not listed throws ArgumentOutOfRangeException. Tap and remove return false when
    /// they could not start, while the other routines return true even if nothing played.
    /// </summary>
    public bool Play(BuildingAnimationState state)
    {
        switch (state)
        {
            case BuildingAnimationState.Tap:
                return PlayTapAnimation();
            case BuildingAnimationState.Drop:
                return PlayDropAnimation();
            case BuildingAnimationState.StartContract:
                return PlayContractAnimation();
            case BuildingAnimationState.ContractReady:
                return PlayContractReadyAnimation();
            case BuildingAnimationState.Remove:
                return PlayRemoveAnimation();
            case BuildingAnimationState.StopRemove:
                return StopRemoveAnimation();
            case BuildingAnimationState.StopContract:
                return StopContractAnimation();
            default:
                throw new ArgumentOutOfRangeException("state", state, null);
        }
    }

    protected bool PlayRemoveAnimation()
    {
        if (animatorComponent == null) return false;

        // The flag is set before ForceNextStrict is checked, so it stays true even when this
        // method then returns false.
        SetLegacyPlaying(true);
        var animationInfo = AnimationPlayer.ForceNextStrict("remove_on");
        if (animationInfo == null) return false;

        var p1 = new MecanimPlaybackParams
        {
            actionType = "remove_on",
            fireAndForget = true
        };
        AnimationPlayer.TryPlay(p1);

        return true;
    }

    protected bool StopRemoveAnimation()
    {
        if (animatorComponent != null)
        {
            SetLegacyPlaying(false);

            if (AnimationPlayer != null)
            {
                var p1 = new MecanimPlaybackParams {
                    actionType = "idle",
                    fireAndForget = true
                };
                // Stopping queues idle through TryQueue, whereas the tap, remove and
                // contract-start routines use TryPlay.
                AnimationPlayer.TryQueue(p1);
            }
        }
        return true;
    }

    protected bool PlayTapAnimation()
    {
        if (animatorComponent == null) return false;

        SetLegacyPlaying(true);
        if (AnimationPlayer == null) return false;
        var animationInfo = AnimationPlayer.ForceNextStrict("tap");
        if (animationInfo == null) return false;

        var p1 = new MecanimPlaybackParams
        {
            actionType = "tap",
            fireAndForget = true
        };
        AnimationPlayer.TryPlay(p1);

        return true;
    }

    protected bool PlayContractAnimation()
    {
        if (state != null && animationComponent != null)
        {
            // Cross-fades over 0.3 seconds. QueueMode.CompleteOthers waits for the other clips to
            // finish first, and PlayMode.StopAll stops them when this clip starts.
            animationComponent
                    .CrossFadeQueued(state.name, 0.3f, QueueMode.CompleteOthers,
                    PlayMode.StopAll);
        }

        if (animatorComponent != null)
        {
            SetLegacyPlaying(true);
            if (AnimationPlayer != null)
            {
                var p1 = new MecanimPlaybackParams
                {
                    actionType = "contract_on",
                    fireAndForget = true
                };

                AnimationPlayer.TryPlay(p1);
            }
        }
        return true;
    }

    protected bool StopContractAnimation()
    {
        if (state != null && animationComponent != null)
        {
            animationComponent.Stop(state.name);
        }

        if (animatorComponent != null)
        {
            SetLegacyPlaying(false);

            if (AnimationPlayer != null)
            {
                var p1 = new MecanimPlaybackParams {
                    actionType = "idle",
                    fireAndForget = true
                };
                AnimationPlayer.TryQueue(p1);
            }
        }
        return true;
    }

    protected bool PlayContractReadyAnimation()
    {
        if (state != null && animationComponent != null)
        {
            animationComponent.Stop(state.name);
        }

        if (animatorComponent != null)
        {
            SetLegacyPlaying(true);
            if (AnimationPlayer != null)
            {
                var p1 = new MecanimPlaybackParams
                {
                    actionType = "contract_finish",
                    fireAndForget = true
                };
                AnimationPlayer.TryQueue(p1);
            }
        }
        return true;
    }

    protected bool PlayDropAnimation()
    {
        if (state != null && animationComponent != null)
        {
            animationComponent.Stop(state.name);
        }

        if (animatorComponent != null)
        {
            SetLegacyPlaying(true);
            if (AnimationPlayer != null)
            {
                var p1 = new MecanimPlaybackParams
                {
                    actionType = "drop",
                    fireAndForget = true
                };
                AnimationPlayer.TryQueue(p1);
            }
        }
        return true;
    }

    /// <summary>
    /// Stops both systems without clearing the playing flag or queuing idle, unlike the Stop
    /// routines.
    /// </summary>
    public void StopAll()
    {
        if (state != null && animationComponent != null)
        {
            animationComponent.Stop(state.name);
        }

        if (animatorComponent != null)
        {
            animatorComponent.Stop();
        }
    }

    private void SetLegacyPlaying(bool value)
    {
        // Callers check animatorComponent for null before calling. HasParameter keeps SetBool away
        // from controllers that lack this parameter.
        if (animatorComponent.HasParameter(PLAYING))
            animatorComponent.SetBool(PLAYING, value);
    }
}
