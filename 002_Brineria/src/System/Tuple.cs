/*
 * Mutable sequential-layout tuple structs with public fields, plus static Create helpers that fill
 * them. Because they are structs, assigning a tuple copies its items.
 */
using System.Runtime.InteropServices;


namespace System
{
	public static class Tuple
	{
		public static Tuple<T1> Create<T1>(T1 item1)
		{
			Tuple<T1> result = new Tuple<T1>();
			result.Item1 = item1;
			return result;
		}

		public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2)
		{
			Tuple<T1, T2> result = new Tuple<T1, T2>();
			result.Item1 = item1;
			result.Item2 = item2;
			return result;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct Tuple<T1>
	{
		public T1 Item1;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct Tuple<T1, T2>
	{
		public T1 Item1;
		public T2 Item2;
	}
}
