using System;

namespace Brineria.Game.Config
{
	/// <summary>
	/// Checks that throw when a caller broke an expectation about the data.
	/// </summary>
	public static class AssertUtility
	{
		public static void IsEqual<T>(T actual, T expected)
		{
			if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(actual, expected))
			{
				throw new InvalidOperationException("Expected " + expected + " but was " + actual);
			}
		}

		public static void Check(bool condition, string info)
		{
			if (!condition)
			{
				throw new InvalidOperationException(info);
			}
		}
	}
}
