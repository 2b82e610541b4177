// Stand-in for the Unity engine (UnityEngine).
using System;

namespace UnityEngine.Assertions
{
	/// <summary>
	/// Unlike Unity's Assert, this stub defines no assertion methods.
	/// </summary>
	public static class Assert
	{
		public static bool raiseExceptions = false;
	}

	public class AssertionException : Exception
	{
		readonly string m_UserMessage;

		public AssertionException(string message, string userMessage) : base(message)
		{
			m_UserMessage = userMessage;
		}

		public override string Message
		{
			get { return m_UserMessage != null ? base.Message + "\n" + m_UserMessage : base.Message; }
		}
	}
}
