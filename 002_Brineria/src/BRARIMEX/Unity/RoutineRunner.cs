/*
 * Lets code without its own MonoBehaviour run coroutines by starting them on one lazily created,
 * scene-persistent GameObject that carries an empty MonoBehaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Unity;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BRARIMEX.Unity
{
	public class RoutineRunner
	{
		const string    Name = "#[Coroutine]";
		static HideFlags _hideFlags;

		static RoutineRunner()
		{
			// In the editor the host stays editable in the inspector; in a player it is marked not
			// editable.
			_hideFlags = Application.isEditor ? HideFlags.None : HideFlags.NotEditable;
		}

		public static MonoBehaviour Executer
		{
			get
			{
				// Unity's == also treats a destroyed host as null, so a destroyed host is replaced
				// on the next access.
				if ( _executer == null )
				{
					_executer = CreateExecuter();
				}
				return _executer;
			}
		}

		public static Coroutine StartCoroutine(IEnumerator coroutine)
		{
			return Executer.StartCoroutine(coroutine);
		}

		private static MonoBehaviour CreateExecuter()
		{
			GameObject runner = null;

			if ( runner == null )
			{
				runner = new GameObject(Name) { hideFlags = _hideFlags };
			}

			Object.DontDestroyOnLoad(runner);
			MonoBehaviour host = runner.GetComponent<RunnerHost>();
			return host != null ? host : runner.AddComponent<RunnerHost>();
		}

		private class RunnerHost : MonoBehaviour
		{
		}

		static MonoBehaviour _executer;
	}
}
