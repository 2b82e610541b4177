/*
 * Switches a target object on and off at random intervals, optionally fading its alpha. Awake
 * picks the first phase and its delay. Update counts the delay down and, at zero, flips the phase,
 * draws the next delay between x and y of appearTime or disappearTime, and applies the change.
 */
using UnityEngine;
using BRARIMEX.Utility;

[ExecuteInEditMode]
public class ToggleTimer : MonoBehaviour 
{
    public GameObject target;
    public Vector2 appearTime = new Vector2(2,3);
    public Vector2 disappearTime = new Vector2(2,3);
    public float alphaFade;
    
    protected float triggerTime;
    protected bool appearing;

    void Awake()
    {
        // The starting phase comes from this component's own GameObject, not from target.
        appearing = !gameObject.activeSelf;
        triggerTime = appearing ? Random.Range(appearTime.x, appearTime.y) : Random.Range(disappearTime.x, disappearTime.y);
    }
    
    void Update() 
    {
        var dt = Time.deltaTime;
        triggerTime -= dt;

        if (triggerTime > 0f)
            return;

        appearing = !appearing;
        triggerTime = appearing ? Random.Range(appearTime.x, appearTime.y) : Random.Range(disappearTime.x, disappearTime.y);

        // A zero or negative alphaFade toggles the target at once, with no fade.
        if(!(alphaFade > 0f))
        {
            UnityTools.TrySetActive(target, appearing);
            return;
        }

        if (appearing)
        {
            UnityTools.TrySetActive(target, true);
            AlphaComponent.TryFade(target, 0f, 1f, alphaFade, null);
        }
        else
        {
            // When fading out, the target is deactivated only in the fade's completion callback.
            AlphaComponent.TryFade(target, 1f, 0f, alphaFade, () => UnityTools.TrySetActive(target, false));
        }
    }
}
