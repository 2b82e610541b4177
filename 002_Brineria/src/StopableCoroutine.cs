using System;
using System.Collections;

public class StoppableCoroutine : IEnumerator
{
	protected event Action Finishing;
	protected IEnumerator generator;

	/// <summary>
	/// Initializes a new instance of the <see cref="StoppableCoroutine"/> class.
	/// </summary>
	/// <param name="generator"> The generator coroutine to iterate on. </param>
	public StoppableCoroutine(IEnumerator generator, Action onFinish = null) {
		this.generator = generator;
		Finishing = onFinish;
	}

	/// <summary> Stops the coroutine. </summary>
	public void Stop() {
		// After Stop, MoveNext returns false, so the runner ends the coroutine. Finishing is not
		// raised and Current throws.
		generator = null;
	}

	/// <summary> Iterates the coroutoine. </summary>
	/// <returns> Moves to the next step in the coroutine's execution. </returns>
	public bool MoveNext() {
		if (generator != null) {
			var value = generator.MoveNext();
			// Finishing fires only when the wrapped generator ends by itself, never after Stop.
			if (!value && Finishing != null) {
				Finishing();
			}
			return value;
		}
		return false;
	}

	/// <summary> Resets the coroutine back to the first step. </summary>
	public void Reset() {
		if (generator != null) {
			generator.Reset();
		}
	}

	/// <summary> Gets the current retrieved value as the result of the execution result. </summary>
	public object Current {
		get {
			if (generator != null) {
				return generator.Current;
			}
			// Reading Current after Stop throws.
			throw new System.InvalidOperationException();
		}
	}
}

public static class StoppableCoroutineExtensions
{
	public static StoppableCoroutine MakeStoppable(this IEnumerator generator) {
		return new StoppableCoroutine(generator: generator);
	}
}
