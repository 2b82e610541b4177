using System;
using System.Globalization;

namespace BRARIMEX
{
	public static class DateTimeExtensions
	{
		/// <summary>
		/// The time of day as ISO 8601 "HH:mm:ss", so times compare as strings.
		/// </summary>
		public static string IsoDateTime(this DateTime dateTime)
		{
			return dateTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
		}
	}
}
