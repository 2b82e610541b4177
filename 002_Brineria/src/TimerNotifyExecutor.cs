/*
 * Times an action with a Stopwatch and reports the elapsed TimeSpan to the Unity log and through
 * GameNotify.Display.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class TimerNotifyExecutor
{
    public static void Execute(Action executableAction, string actionName)
    {
        var stopWatch = new Stopwatch();
        stopWatch.Start();

        if (executableAction != null)
        {
            executableAction();
        }

        var message = string.Format("Finished action <{0}> in {1} ", actionName,
            stopWatch.Elapsed);
        Debug.Log(message);
        GameNotify.Display(message, 3);
    }

    /// <summary>
    /// Timing starts now; the returned callback stops the watch and reports. Invoke it when the
    /// work ends, because any later call reports the same stopped time.
    /// </summary>
    public static Action LateExecute(string actionName)
    {
        var mStopwatch = new Stopwatch();
        mStopwatch.Start();

        return () =>
        {
            mStopwatch.Stop();
            var message = string.Format("Finished action <{0}> in {1} ", actionName,
                mStopwatch.Elapsed);
            Debug.Log(message);
            GameNotify.Display(message, 3);
        };
    }
}
