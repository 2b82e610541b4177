/*
 * Extension methods that search an Animation's clip states by name. They either pick one matching
 * name at random through GetRandom or return every match, and they can list the states currently
 * playing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BRARIMEX.Extensions;

public static class AnimationExtension
{
    public static string RandomAnimationNameContaining(this Animation pAnimation, string pIncludedName, string pWeaponName)
    {
        var pattern = new List<string>();
        foreach(AnimationState state in pAnimation)
        {
            // Case-sensitive match on the included name and the weapon name joined by one space.
            // For example, "Idle" and "Sword" match a state named "Idle Sword 2".
            if(state.name.Contains(pIncludedName + " " + pWeaponName))
            {
                pattern.Add(state.name);
            }
        }
        return pattern.GetRandom();
    }

    public static string RandomAnimationNameContaining(this Animation pAnimation, string pIncludedName)
    {
        var pattern = new List<string>();
        foreach (AnimationState state in pAnimation)
        {
            // Both sides are lowered first, so this overload ignores case, unlike the one above.
            if (state.name.ToLower().Contains(pIncludedName.ToLower()))
            {
                pattern.Add(state.name);
            }
        }
        return pattern.GetRandom();
    }

    public static IEnumerable<string> AnimationsContaining(this Animation pAnimation, string pString)
    {
        var states = pAnimation.Cast<AnimationState>();
        return states.Where(mAnim => mAnim.name.ToLower().Contains(pString.ToLower())).Select(mAnim => mAnim.name);
    }

    public static IEnumerable<AnimationState> CurrentlyPlayedAnimations(this Animation pAnimation)
    {
        // Where is deferred, so IsPlaying is checked when the result is enumerated, not when this
        // method returns.
        var currentlyPlayedAnims = pAnimation.OfType<AnimationState>().Where(item => pAnimation.IsPlaying(item.name));
        return currentlyPlayedAnims;
    }
}
