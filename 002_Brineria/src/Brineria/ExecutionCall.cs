/*
 * Maps a call safety type to one of three shared strategies, each running the non-null delegates
 * in a slice of an action array. FullySafeCall logs each exception and goes on, SafeCall stops at
 * the first exception, and UnsafeCall lets exceptions reach the caller.
 */
using System;
using UnityEngine;
using Brineria.Game;

namespace Brineria
{
    /*
     * Selects the execution call strategy for a call safety type.
     */
    public class ExecutionCall
    {
        public static IExecutionCall GetExecutionCall(CallSafetyType safetyType)
        {
            switch (safetyType)
            {
                case CallSafetyType.Unsafe:
                    return UnsafeCall.Default;
                case CallSafetyType.FullySafe:
                    return FullySafeCall.Default;
                // Any other value, including an undefined enum value, falls back to SafeCall.
                default:
                    return SafeCall.Default;
            }
        }
    }

	public sealed class FullySafeCall : IExecutionCall
	{
		public static readonly FullySafeCall Default = new FullySafeCall();
		
		public void Invoke(Action[] array, int offset, int size)
		{
			for (int i = offset, max = GetMax(array, offset, size); i < max; ++i)
			{
				// The try sits inside the loop, so a throwing delegate is logged and the next
				// index still runs.
				try
				{
					var item = array[i];
					if (item != null) item();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
		
		static int GetMax(System.Array array, int offset, int size)
		{
			if (array == null) return 0;
			// Clamps the end to the array length: length 5, offset 3 and size 4 give max 7,
			// clamped to 5, so indices 3 and 4 run.
			int arrayLength = array.Length, max = offset + size;
			return max < arrayLength ? max : arrayLength;
		}
	}

	public sealed class SafeCall : IExecutionCall
	{
		public static readonly SafeCall Default = new SafeCall();
		
		public void Invoke(Action[] array, int offset, int size)
		{
			// One try wraps the whole loop: if index 2 of 0..4 throws, it is logged and indices 3
			// and 4 never run.
			try
			{
				for (int i = offset, max = GetMax(array, offset, size); i < max; ++i)
				{
					var item = array[i];
					if (item != null) item();
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
		
		static int GetMax(System.Array array, int offset, int size)
		{
			if (array == null) return 0;
			int arrayLength = array.Length, max = offset + size;
			return max < arrayLength ? max : arrayLength;
		}
	}

	public sealed class UnsafeCall : IExecutionCall
	{
		public static readonly UnsafeCall Default = new UnsafeCall();
		
		public void Invoke(Action[] array, int offset, int size)
		{
			// There is no clamp or null check, so the caller must pass a non-null array with
			// offset plus size within its length.
			for (int i = offset, max = offset + size; i < max; ++i)
			{
				var item = array[i];
				if (item != null) item();
			}
		}
	}
}
