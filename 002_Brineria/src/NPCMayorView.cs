/*
 * Animation view for a mayor NPC. On Awake it caches the Animator, turns off its warnings and
 * makes sure an NpcHeadTracker is present. UpdateAnimation maps the humanoid's Activity onto the
 * walk and wave animator integers and requests named animations through the humanoid.
 */
using Brineria.Game;
using UnityEngine;

public class NPCMayorView : Brineria.Game.AI.PeopleView {
    /// <summary>
    /// Parameter hashes are computed once, so the SetInteger calls pass ints rather than strings.
    /// </summary>
    public static readonly int WalkingParam = Animator.StringToHash("walk");
    public static readonly int WavingParam = Animator.StringToHash("wave");

    protected override void Awake() {
        base.Awake();
        animator = GetComponent<Animator>();
        if (animator) {
            animator.logWarnings = false;
        }
        BRARIMEX.Utility.UnityTools.RequireComponent<NpcHeadTracker>(this.gameObject);
    }

    #region Animations

    public Promises.IPromise PlayLevelUp() {
        return humanoid.PlayAnimation("level_up");
    }

    public override Promises.IPromise PlayMeetThe() {
        return humanoid.PlayAnimation("meet_the");
    }

    public override void SetWaving(bool value) {
        base.SetWaving(value);
        Brineria.Game.AI.Activity a = humanoid.Activity;
        // Waving stays on during the Greet activity even when isWaving is false.
        animator.SetInteger(WavingParam, (a == Brineria.Game.AI.Activity.Greet || isWaving) ? 1 : 0);
    }

    protected override void UpdateAnimation() {
        base.UpdateAnimation();

        if (!animator || !animator.enabled) {
            return;
        }

        // Requested on every update that gets past the animator check; when the activity is Talk,
        // the talk request below comes after it.
        humanoid.PlayAnimation("idle");

        Brineria.Game.AI.Activity a = humanoid.Activity;

        animator.SetInteger(WavingParam, (a == Brineria.Game.AI.Activity.Greet || isWaving) ? 1 : 0);
        animator.SetInteger(WalkingParam, (a == Brineria.Game.AI.Activity.Walk) ? 1 : 0);

        if (a == Brineria.Game.AI.Activity.Talk) {
            humanoid.PlayAnimation("talk");
        }
    }
    #endregion
}
