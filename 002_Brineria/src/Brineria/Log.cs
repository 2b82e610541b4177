/*
 * Routes game messages to Unity's logger, tagged with "Game:". Info, Warning and Error are
 * compiled only where DEBUG or ENABLE_LOG is defined; elsewhere their calls, including the
 * argument expressions, are removed. Exception has no condition and always logs.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace Brineria 
{
	public static class Log 
	{
		public const string PREFIX = "Game:";

		public const string DEBUG = "DEBUG";
		public const string ENABLE_LOG = "ENABLE_LOG";

		[Conditional(DEBUG)]
		[Conditional(ENABLE_LOG)]
		public static void Info(string text, UnityEngine.Object context = null)
		{
			UnityEngine.Debug.logger.Log(LogType.Log, PREFIX, text, context);
		}

		[Conditional(DEBUG)]
		[Conditional(ENABLE_LOG)]
		public static void Warning(string text, UnityEngine.Object context = null)
		{
			UnityEngine.Debug.logger.Log(LogType.Warning, PREFIX, text, context);
		}

		[Conditional(DEBUG)]
		[Conditional(ENABLE_LOG)]
		public static void Error(string text, UnityEngine.Object context = null)
		{
			UnityEngine.Debug.logger.Log(LogType.Error, PREFIX, text, context);
		}

		public static void Exception(Exception e, UnityEngine.Object context = null)
		{
			UnityEngine.Debug.LogException(e, context);
		}
	}
}
