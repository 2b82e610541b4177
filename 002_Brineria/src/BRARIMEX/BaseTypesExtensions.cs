/*
 * Holds two small helpers: a float test that is false for NaN and both infinities, and a try-style
 * read of a nullable struct.
 */
namespace BRARIMEX
{
	public static class BaseTypesExtensions
	{
		public static bool HasValue(this float value)
		{
			return !float.IsNaN(value) && !float.IsInfinity(value);
		}

		public static bool TryGet<T>(this T? source, out T value) where T : struct
		{
			if (source.HasValue)
			{
				value = source.Value;
				return true;
			}

			value = default(T);
			return false;
		}
	}
}
