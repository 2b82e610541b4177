/*
 * Priority constants for event subscribers, ranging from LAST at int.MinValue to FIRST at
 * int.MaxValue, with steps of 10000 around 0.
 */
using UnityEngine;

using BRARIMEX;

namespace Brineria.MVCS
{
	public static class EventPriority
	{
		public const int LAST 	 = int.MinValue;
		public const int FIRST 	 = int.MaxValue;
		public const int LOW 	 = -10000;
		public const int DEFAULT = 0;
		public const int HIGH 	 = 10000;
	}
}
