/*
 * Sets an Animator trigger on the same object, either at once or after a random delay when
 * delayRandom is positive. Each SetState call first stops any delayed state still pending, so only
 * the latest request fires.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class CrowdController : MonoBehaviour
{
    public float delayRandom = 0;

    private Animator animator;

    private IEnumerator currentEnumerator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void SetState(string state)
    {
        if (currentEnumerator != null) StopCoroutine(currentEnumerator);
        if (delayRandom > 0)
        {
            StartCoroutine(currentEnumerator = SetStateRoutine(state));
        }
        else
        {
            ApplyState(state);
        }
    }

    private IEnumerator SetStateRoutine(string state)
    {
        // The delay is uniform between 0 and delayRandom seconds; e.g. delayRandom 2 and
        // Random.value 0.25 waits 0.5 s.
        yield return new WaitForSeconds(Random.value*delayRandom);
        ApplyState(state);
    }

    private void ApplyState(string state)
    {
        // Does nothing when no Animator was found in Awake.
        if (animator) animator.SetTrigger(state);
    }
}
