using System;

/// <summary>
/// Runs its executor for every animation event whose string parameter matches, until disposed.
/// </summary>
public class AnimationEventObserver : IDisposable
{
    public string animationEventStringParameter;
    public Action<FakeAnimationEvent> executor;

    public bool IsDisposed { get; private set; }

    public void Dispose()
    {
        IsDisposed = true;
    }
}
