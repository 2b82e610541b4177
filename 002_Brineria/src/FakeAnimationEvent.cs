/*
 * Serializable copy of a UnityEngine.AnimationEvent's data, filled field by field by FromEvent, so
 * an event's parameters, target function and time can be kept as a plain object.
 */
using System;
using UnityEngine;

[Serializable]
public class FakeAnimationEvent
{
    public float floatParameter;
    public string functionName;
    public int intParameter;
    public SendMessageOptions messageOptions;
    /// <summary>
    /// Only the reference is copied, so both events point at the same Unity object.
    /// </summary>
    public UnityEngine.Object objectReferenceParameter;
    public string stringParameter;
    public float time;

    public static FakeAnimationEvent FromEvent(UnityEngine.AnimationEvent animationEvent)
    {
        return new FakeAnimationEvent
        {
            floatParameter = animationEvent.floatParameter,
            functionName = animationEvent.functionName,
            intParameter = animationEvent.intParameter,
            messageOptions = animationEvent.messageOptions,
            objectReferenceParameter = animationEvent.objectReferenceParameter,
            stringParameter = animationEvent.stringParameter,
            time = animationEvent.time,
        };
    }
}
