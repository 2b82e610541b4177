/*
 * Progress reporter that keeps both callback shapes in one object array: an Action<T> from the
 * constructor and Action<object, T> handlers added through the event. Null callbacks are ignored
 * on the way in. Report walks the array in order, calling simple callbacks with the value and
 * event handlers with this and the value.
 */
using BRARIMEX;


namespace System
{
	public class Progress<T> : IProgress<T>
	{
		#region API

		public Progress() { }
		public Progress(Action<T> action)
		{
			if (action == null)
				return;
			Arrays.Add(ref onProgressChanged.array, ref onProgressChanged.size, action);
		}

		public event Action<object, T> ProgressChanged
		{
			add
			{
				if (value == null)
					return;
				Arrays.Add(ref onProgressChanged.array, ref onProgressChanged.size, value);
			}
			remove
			{
				Arrays.Remove(onProgressChanged.array, ref onProgressChanged.size, value);
			}
		}

		public void Report(T value)
		{
			for (int i = 0; i < onProgressChanged.size; i++)
			{
				Action<T> simple = onProgressChanged.array[i] as Action<T>;
				if (simple != null)
				{
					simple(value);
					continue;
				}
				Action<object, T> progress = onProgressChanged.array[i] as Action<object, T>;
				if (progress != null)
				{
					progress(this, value);
					continue;
				}
				// Any other entry stops the loop with NotSupportedException, so callbacks after it
				// are not called.
				throw new NotSupportedException("Unknown callback type: " + onProgressChanged.array[i]);
			}
		}

		#endregion
		#region Implementation

		protected ArraySize<object> onProgressChanged;

		#endregion
	}
}
