/*
 * Forwards animator state enter and exit to the animated GameObject as AnimatorStateEnter and
 * AnimatorStateExit messages carrying the state info. No receiver is required.
 */
using UnityEngine;

public class DefaultStateMachineBehaviour : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.SendMessage("AnimatorStateEnter", stateInfo, SendMessageOptions.DontRequireReceiver);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.SendMessage("AnimatorStateExit", stateInfo, SendMessageOptions.DontRequireReceiver);
    }
}
