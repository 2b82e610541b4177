// Stand-in for the Unity engine (UnityEngine).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		internal string m_Name;
		internal int m_BuildIndex;
		internal bool m_Loaded;

		public string name { get { return m_Name; } }

		public GameObject[] GetRootGameObjects()
		{
			var roots = new System.Collections.Generic.List<GameObject>();
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				if (go.transform.m_Parent == null && !go.m_DontDestroyOnLoad) roots.Add(go);
			}
			return roots.ToArray();
		}
	}

	public static class SceneManager
	{
		static Scene s_Active = new Scene { m_Name = string.Empty, m_BuildIndex = 0, m_Loaded = true };

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		public static Scene GetActiveScene() { return s_Active; }

		public static void LoadScene(string sceneName, LoadSceneMode mode) { Load(sceneName, -1, mode); }

		/// <summary>
		/// Loading runs at once inside this call, whereas Unity finishes LoadScene in the next
		/// frame; the new scene gets build index -1 whatever its name.
		/// </summary>
		static void Load(string name, int buildIndex, LoadSceneMode mode)
		{
			Scene previous = s_Active;
			var scene = new Scene { m_Name = name, m_BuildIndex = buildIndex, m_Loaded = true };
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject root in previous.GetRootGameObjects()) root.DestroyNow();
				if (sceneUnloaded != null) sceneUnloaded(previous);
				s_Active = scene;
				Time.LevelLoadTime = Time.time;
				if (activeSceneChanged != null) activeSceneChanged(previous, scene);
			}
			if (sceneLoaded != null) sceneLoaded(scene, mode);
			if (mode == LoadSceneMode.Single) EngineLoop.SendToAll("OnLevelWasLoaded", buildIndex);
		}
	}
}
