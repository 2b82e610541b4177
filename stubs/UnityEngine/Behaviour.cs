// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				bool active = m_GameObject != null && m_GameObject.activeInHierarchy && m_Awoken;
				m_Enabled = value;
				if (active) EngineLoop.SendLifecycle(this, value ? "OnEnable" : "OnDisable");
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
			if (m_Enabled) EngineLoop.SendLifecycle(this, active ? "OnEnable" : "OnDisable");
		}
	}
}
