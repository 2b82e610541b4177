// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool m_Enabled = true;
		bool m_Live;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (m_Awoken && m_GameObject != null && m_GameObject.activeInHierarchy) SetLive(value);
			}
		}

		internal void SetEnabledSilently(bool value)
		{
			m_Enabled = value;
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && !m_Destroyed; }
		}

		internal override void OnActiveChanged(bool active)
		{
			SetLive(active && m_Enabled);
		}

		void SetLive(bool live)
		{
			if (m_Live == live) return;
			m_Live = live;
			EngineLoop.SendLifecycle(this, live ? "OnEnable" : "OnDisable");
		}
	}
}
